using UnityEngine;
using Nomads;

//场景内置于unity editor之中，以便编辑和预览

[ExecuteInEditMode]//<<------***notice
public class xARMProxy : MonoBehaviour
{
}
