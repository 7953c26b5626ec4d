/*
 * Turns a saved value into the type of the field it is loaded into. Strings pass through
 * unchanged. Numbers are parsed, and bools and the listed enums map from their text. Any other
 * type logs an error and returns the input as is.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

public static class TypeConverter
{
	public static object ConvertType(object val, Type type)
	{
		string val_string = val as string;
		
		// Hard fail if we can;t convert
		if(type == typeof(String))
			return val;
		// Parse throws on text that is not a whole number, such as "3.5", so a bad value stops the
		// load.
		if(type == typeof(int))
			return int.Parse(val_string);
		if(type == typeof(long))
			return long.Parse(val_string);
		// Convert must always be Invariant Invariant
		if(type == typeof(float))
			return float.Parse(val_string, CultureInfo.InvariantCulture);
		if(type == typeof(bool))
		{
			// Case-insensitive: "1", "True" or "YES" give true, and anything else, such as "0" or
			// "no", gives false without throwing.
			switch( val_string.ToLower() )
			{
			case "1":
			case "true":
			case "yes":
				return true;
			default:
				return false;
			}
		}
		// Convert must always be Invariant Invariant
		if(type == typeof(double))
			return double.Parse(val_string, CultureInfo.InvariantCulture);
		// Enum.Parse needs the member name as saved and throws when no member matches.
		if(type == typeof(CharacterDirection))
			return Enum.Parse(typeof(CharacterDirection), val_string);
		if(type == typeof(Character.ActionType))
			return Enum.Parse(typeof(Character.ActionType), val_string);
		if(type == typeof(CharacterType))
			return Enum.Parse(typeof(CharacterType), val_string);
		if(type == typeof(Character.ActionType.CharacterAction))
			return Enum.Parse(typeof(Character.ActionType.CharacterAction), val_string);
		if (type == typeof(TutorialAnimationType)) 
			return Enum.Parse(typeof(TutorialAnimationType), val_string);
		UnityEngine.Debug.LogError("Unknown Serialization Type : "+type.ToString()+". Add this type to TypeConverter.cs");
		return val;
	}
}
