/*
 * Marks serialized fields with a Unity PropertyAttribute that carries no data.
 */
using UnityEngine;

namespace Alvedex
{
    public class EnumMaskField : PropertyAttribute
    {
        public EnumMaskField()
        {
        }
    }
}
