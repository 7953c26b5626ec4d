using System;
using UnityEngine;

/*  
/   The only goal of this attribute is to avoid having to manage correctly linked properties and fields manually. 
/   SingleReferenceAttribute does simple proper serialization of a reference to an object.
/   By default the constructor will point at a save and load function
/   called respectively Serialize and Deserialize. 
/*/
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class SingleReferenceAttribute : Attribute
{
	private string mSaveFunctionName;
    private string mLoadFunctionName;
    
    public delegate string Save();
    /// <summary>
    /// Unlike the complex load, this returns a new object, and the caller assigns it to the member.
    /// </summary>
    public delegate object Load(string s); // notice the return type, we have to return an object that we take
    // to the class and the deserialize input data
    
    // Other constructor overloads can be added 
    // (and attribute use='ed' accordingly) in
    // need of more complex save functions
    public SingleReferenceAttribute(string saveFunctionName, string loadFunctionName)
    {
        mSaveFunctionName = saveFunctionName;
        mLoadFunctionName = loadFunctionName;
    }
    
    // In the case that your attribute is the same type as the declaring class
    // You can use the following constructor to use Serialize and Deserialize as default functions
    public SingleReferenceAttribute()
    {
        mSaveFunctionName = "Serialize";
        mLoadFunctionName = "Deserialize";
    }
    
    private System.Type mObjectType;
    /// <summary>
    /// The given type overrides the member's declared type when finding the static load method,
    /// which is useful when Deserialize is declared on another type.
    /// </summary>
    public SingleReferenceAttribute(System.Type type)
    {
        mSaveFunctionName = "Serialize";
        mLoadFunctionName = "Deserialize";
        mObjectType = type;
    }
    
    /// <summary>
    /// Calls the instance method named for saving on the referenced object. That method takes no
    /// arguments and returns a string. A null reference yields "FAIL".
    /// </summary>
    public string Serialize(object obj)
    {
        // Serialize takes the current value of the field tagged with this attribute
        // We have to use reflection to call a byname function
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
    /// The load method must be static on type or on the injected type, take a string and return an
    /// object. CreateDelegate throws if no such method exists.
    /// </summary>
    public object Deserialize(string s, System.Type type)
    {
        // if ObjectType has been injected with the constructor, use that
        if (mObjectType != null)
        {
            type = mObjectType;
        }
        // Deserialize takes a string and calls on the specified static method name of 'type'
        Load DeserializeFunction = Delegate.CreateDelegate(typeof(Load), type, mLoadFunctionName) as Load;

        return DeserializeFunction(s);
    }
}
