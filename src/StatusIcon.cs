/*
 * Declares an empty script type with no members of its own.
 */
using UnityEngine;

public class StatusIcon : DCScriptBase {
	
}
