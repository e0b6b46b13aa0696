using System;

/// <summary>
/// UxInspector を使うクラスであることを宣言するための Attribut
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class UseUxInspector : Attribute
{

}
