using System;

/// <summary>
/// UxInspectable を使わないクラスとして宣言するための Attribut
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class DontUseUxInspector : Attribute
{
}
