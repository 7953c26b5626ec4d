using System;
using UnityEngine;

/*  
/   SimpleAttribute is the simplest of the attributes we have.
/   Any field or property or member tagged with this attribute. If the field is a string,
/   it'll be serialized in as a string. If the field is an int, it'll be serialized as an int.
/   SimpleAttribute is almost only use for base type, eg. int, float, double, long.
/*/
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class SimpleAttribute : Attribute
{
}
