using UnityEngine;

// The root object of a scene, named after it; pages are loaded under it.
public class SceneRoot : MonoBehaviour
{
}
