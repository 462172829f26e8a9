/*
 * Builds an ExerciseDefinition from JSON text: an orientation plus a list of hidden objects with
 * position and rotation. Entries named hpimage, bgd or iSO (any case) are dropped, and each kept
 * position is shifted by a fixed border.
 */
using UnityEngine.SceneManagement;

using System;
using System.Collections.Generic;

using UnityEngine;
using System.Collections;

public static class HiddenPicturesUtils
{
    /// <summary>
    /// Subtracted from both x and y of every kept object, so x 105 becomes 100.
    /// </summary>
    private const float _fixed_border = 5.0f;

	/// <summary>
	/// Simple Json Parser.
	/// </summary>
    public static ExerciseDefinition GetExerciseDefinitionFromJson(string json, bool avoidCrashIfJsonIsInvalid)
    {
        ExerciseDefinition result = new ExerciseDefinition();

        Dictionary<string, object> obj = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
        // With the flag off, JSON that does not parse to an object leaves obj null, and the
        // orientation lookup then throws.
        if (avoidCrashIfJsonIsInvalid && obj == null)
        {
            result.hiddenObjects = new List<HiddenObjectDefinition>();
            return result;
        }

        // A missing key or "landscape" in any case gives LANDSCAPE; any other value, such as
        // "square", gives PORTRAIT.
        if (!obj.ContainsKey("orientation") || string.Compare(obj["orientation"].ToString(), "landscape", true) == 0)
        {
            result.orientation = Orientation.LANDSCAPE;
        }
        else
        {
            result.orientation = Orientation.PORTRAIT;
        }

        // The "hidden_objects" key is required; the dictionary indexer throws if it is absent.
        IList hiddenObjectsDefinitionsJSON = (IList)obj["hidden_objects"];
        result.hiddenObjects = new List<HiddenObjectDefinition>();
        
        for (int i = 0; i < hiddenObjectsDefinitionsJSON.Count; i++)
        {
            HiddenObjectDefinition hidden_object = new HiddenObjectDefinition();

            IDictionary objJSON = (IDictionary)hiddenObjectsDefinitionsJSON[i];

            // Set up the hidden_object definition
            hidden_object.text = objJSON["name"].ToString();
            if(string.Compare(hidden_object.text, "hpimage", true) == 0 || string.Compare(hidden_object.text, "bgd", true) == 0 || string.Compare(hidden_object.text, "iSO", true) == 0)
                continue;
            
            hidden_object.position.x = float.Parse(objJSON["x"].ToString());
            hidden_object.position.y = float.Parse(objJSON["y"].ToString());

            //the image center of the wordsearch is offseted by this number of pixels in x and in y
            hidden_object.position.x -= _fixed_border;
            hidden_object.position.y -= _fixed_border;
            
            if (objJSON.Contains("rotation"))
            {
                // The sign is flipped, so 30 becomes -30; a missing rotation stays 0.
                hidden_object.rotation = float.Parse(objJSON["rotation"].ToString()) * -1;
            }
            else
            {
                hidden_object.rotation = 0;
            }
            
            result.hiddenObjects.Add(hidden_object);
        }

        return result;
    }
}
