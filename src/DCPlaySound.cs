/*
 * Subclasses NGUI's UIPlaySound without adding or changing any behaviour.
 */
using UnityEngine;

public class DCPlaySound : UIPlaySound {
}
