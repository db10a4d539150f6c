using UnityEngine;

public class LevelMstListModel : ScriptableObject
{

}
