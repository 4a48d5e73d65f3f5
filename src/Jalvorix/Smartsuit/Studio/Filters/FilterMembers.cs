/*
 * Fields and methods of a filter are described here. FilterParam marks fields and FilterFunc marks
 * methods. FilterField and FilterMethod pair each reflected FieldInfo or MethodInfo with its
 * attribute. Both can then be handled through the abstract base, whose Title comes from that
 * attribute.
 */
using System;
using UnityEngine;
using System.Reflection;
using UnityEngine.Events;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public abstract class FilterMemger
    {
        public abstract string Title { get; }
    }

    public class FilterField : FilterMemger 
    {
        public FieldInfo info;
        public FilterParam attr;

        /// <summary>
        /// attr must be assigned before Title is read, or this throws a NullReferenceException.
        /// </summary>
        public override string Title { get { return attr.Title; } }
    }
    public class FilterMethod : FilterMemger
    {
        public MethodInfo info;
        public FilterFunc attr;
        public override string Title { get { return attr.Title; } }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, 
       AllowMultiple = true)]
    public class FilterParam : Attribute
    {
        public enum SourceType
        {
            NONE,
            ACTOR
        }

        public FilterParam() { }

        public string  Title { get; set; }
        /// <summary>
        /// Defaults to NONE, the first enum member.
        /// </summary>
        public SourceType Source { get; set; }
        public bool EditorOnly { get; set; }
        public bool UseWidget { get; set; }
        public string[] Options { get; set; }		
        public bool SupportsLive { get; set; }

    }

    [AttributeUsage(AttributeTargets.Method, Inherited = true,
        AllowMultiple = true)]
    public class FilterFunc : Attribute
    {
        public FilterFunc() { }

        public string Title { get; set; }
        public bool EditorOnly { get; set; }
        public bool SupportsLive { get; set; }

    }
}
