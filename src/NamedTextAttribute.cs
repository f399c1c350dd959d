using System;

/// <summary>
/// Marks a string field (or list of strings) that holds named text keys for LanguageProvider,
/// not the text itself.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class NamedTextAttribute : Attribute
{
}
