using System;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/*  
/   The only goal of this attribute is to avoid having to manage correctly linked properties and fields manually. 
/   To manage complex structures, classes containing classes, you can use this attribute to specify your save function
/   and your load function. The default save function is Serialize and the default load function is Deserialize. 
/*/
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class ComplexAttribute : Attribute
{
	private string mSaveFunctionName;
    private string mLoadFunctionName;

    // Other constructor overloads can be added 
    // (and attribute use='ed' accordingly) in
    // need of more complex save functions
    public ComplexAttribute(string save, string load)
    {
        mSaveFunctionName = save;
        mLoadFunctionName = load;
    }

    public ComplexAttribute()
    {
        mSaveFunctionName = "Serialize";
        mLoadFunctionName = "Deserialize";
    }

    public delegate string Save();
    public delegate void Load(string s);

    /// <summary>
    /// Builds an instance delegate to the method named for saving on obj itself, so that method
    /// must take no arguments and return a string. A null value is logged and written as "FAIL".
    /// </summary>
    public string Serialize(object obj)
    {
        if (obj != null)
        {
            Save SerializeFunction = Delegate.CreateDelegate(typeof(Save), obj, mSaveFunctionName) as Save;
            return SerializeFunction();
        }
        else
        {
            Debug.Log("Object trying to serialize is null");
            return "FAIL";
        }
    }

    /// <summary>
    /// The load method is called on the existing object, which must already be non-null; the ref is
    /// never reassigned, so the object is changed in place.
    /// </summary>
    public void Deserialize(ref object obj, string s)
    {
        Load DeserializeFunction = Delegate.CreateDelegate(typeof(Load), obj, mLoadFunctionName) as Load;
        DeserializeFunction(s);
    }
}
