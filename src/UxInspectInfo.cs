using System;
using UnityEngine;

/// <summary>
/// Property に対してインスペクター上で表示する 名前 や Tool-tip を宣言するための Attribut
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class UxInspectInfo : Attribute
{
    private string description;
    private IInspectable inspector;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="_description"> 表示する Tool-tip </param>
    public UxInspectInfo(string _description)
    {
        description = _description;
        // Null unless this instance, such as a subclass, implements IInspectable; "as" never
        // throws here.
        inspector = this as IInspectable;
    }
}
