// Stands in for the Unity engine's social platform namespaces (named only by using lines).
namespace UnityEngine.SocialPlatforms { }
namespace UnityEngine.SocialPlatforms.GameCenter { }
