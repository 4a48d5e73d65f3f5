/*
 * Data-less marker attribute that can be applied only to fields.
 */
using System;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, Inherited = true,
    AllowMultiple = true)]
public class StudioSerializable : Attribute
{
}
