/*
 * Holds inspector references to a cut-in's image, name sprite and two labels, plus NoSubHeight.
 */
using UnityEngine;

public class CutinEffect : MonoBehaviour
{
    public SpriteRenderer cutinImage;
    public SpriteRenderer skillName;
    public UILabel skillLabel;
    public UILabel skillSubLabel;

    public int NoSubHeight = 30;
}
