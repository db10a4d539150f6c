using UnityEngine;

/// <summary>
/// Base of the game's managers: Instance finds the one T in the scene or creates a GameObject
/// holding it, kept across scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (T)FindObjectOfType(typeof(T));
				if (instance == null)
				{
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}
}
