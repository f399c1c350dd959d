// Stand-in for the Parse SDK: the attributes that name a ParseObject subclass's class and its properties' fields.
using System;

namespace Parse
{
    /// <summary>
    /// The Parse class a ParseObject subclass is stored as.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ParseClassNameAttribute : Attribute
    {
        public ParseClassNameAttribute(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; }
    }

    /// <summary>
    /// The field a property's GetProperty and SetProperty read and write.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ParseFieldNameAttribute : Attribute
    {
        public ParseFieldNameAttribute(string fieldName)
        {
            FieldName = fieldName;
        }

        public string FieldName { get; }
    }
}
