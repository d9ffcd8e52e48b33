namespace Prisarix.Common.CodeConventions.Attributes;

/// <summary>
/// Структуру перед использованием проверяют по признаку <see cref="CheckMemberName"/>: <c>default</c> не инициализирована.
/// </summary>
[AttributeUsage(AttributeTargets.Struct)]
public sealed class StructShouldBeCheckedBeforeUseAttribute(string checkMemberName) : Attribute
{
    public string CheckMemberName { get; } = checkMemberName;
}
