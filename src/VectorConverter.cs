using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Lets JsonFx read and write Unity Vector2, Vector3 and Vector4 values as objects with x, y, z and
/// w keys. CanConvert limits the converter to those three types. ReadJson rebuilds a vector from
/// the key map, passing each component through CastFloat. WriteJson produces the matching map. Both
/// throw NotImplementedException for any other type.
/// </summary>
public class VectorConverter : JsonConverter
{
    public override bool CanConvert (Type type)
    {
        return (
            type == typeof(Vector2) || 
            type == typeof(Vector3) || 
            type == typeof(Vector4)
        );
    }

    public override object ReadJson (Type type, Dictionary<string, object> values)
    {
        if (type == typeof(Vector2))
        {
            // Every component key must be present; a missing "y", for example, throws
            // KeyNotFoundException.
            return new Vector2(
                CastFloat(values["x"]),
                CastFloat(values["y"])
            );
        }
        else if (type == typeof(Vector3))
        {
            return new Vector3(
                CastFloat(values["x"]),
                CastFloat(values["y"]),
                CastFloat(values["z"])
            );
        }
        else if (type == typeof(Vector4))
        {
            return new Vector4(
                CastFloat(values["x"]),
                CastFloat(values["y"]),
                CastFloat(values["z"]),
                CastFloat(values["w"])
            );
        }

        // Only reached when a type that CanConvert would reject is passed in directly.
        throw new NotImplementedException("Can only read Vector2,3,4. Not objects of type "+type);
    }

    public override Dictionary<string, object> WriteJson (Type type, object value)
	{
		if (type == typeof(Vector2))
		{
			Vector2 v = (Vector2)value;
			// Components are written as floats, and a Vector2 gets only x and y, so it reads back
			// through the Vector2 branch.
			return new Dictionary<string, object>() {
				{ "x", v.x },
				{ "y", v.y },
			};
		}
		else if (type == typeof(Vector3))
		{
			Vector3 v = (Vector3)value;
			return new Dictionary<string, object>() {
				{ "x", v.x },
				{ "y", v.y },
				{ "z", v.z },
			};
		}
		else if (type == typeof(Vector4))
		{
			Vector4 v = (Vector4)value;
			return new Dictionary<string, object>() {
				{ "x", v.x },
				{ "y", v.y },
				{ "z", v.z },
				{ "w", v.w }
			};
		}

		throw new NotImplementedException("Can only write Vector2,3,4. Not objects of type "+type);
	}
}
