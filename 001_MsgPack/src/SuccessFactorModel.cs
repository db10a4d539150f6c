using UnityEngine;

public class SuccessFactorModel : ScriptableObject
{

}
