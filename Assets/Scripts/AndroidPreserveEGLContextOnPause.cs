/*
 * Empty component that adds no behaviour beyond being attachable.
 */
using UnityEngine;

public class AndroidPreserveEGLContextOnPause : MonoBehaviour
{
}
