// Stand-in for NGUI's widgets and their assets (UIWidget, UILabel, UISprite, UISpriteData, UISpriteAnimation, UITexture, UIAtlas, UIFont): a renderer, so they keep what the game sets.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int depth;
	public int width = 100;
	public int height = 100;
	public UIPanel panel;

	public Transform cachedTransform { get { return transform; } }

	public float alpha { get { return color.a; } set { color.a = value; } }

	public Vector2 localSize { get { return new Vector2(width, height); } }

	// Corners in the widget's own space, from its size and pivot.
	public Vector3[] localCorners
	{
		get
		{
			int p = (int)pivot;
			float x0 = -(p % 3) * 0.5f * width, y1 = (p / 3) * 0.5f * height;
			return new[] { new Vector3(x0, y1 - height), new Vector3(x0, y1), new Vector3(x0 + width, y1), new Vector3(x0 + width, y1 - height) };
		}
	}
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	public string text = "";
	public UIFont font;
	public string fontOriginName;
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;
	public bool multiLine = true;
}

public class UISpriteData
{
	public string name = "Sprite";
	public int x, y, width, height;
}

public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		return spriteList.Find(s => s.name == name);
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;

	public UISpriteData GetAtlasSprite()
	{
		return atlas == null ? null : atlas.GetSprite(spriteName);
	}

	// A pixel-perfect sprite takes its atlas entry's size.
	public void MakePixelPerfect()
	{
		UISpriteData sd = GetAtlasSprite();
		if (sd == null) return;
		width = sd.width;
		height = sd.height;
	}
}

public class UISpriteAnimation : MonoBehaviour { }

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UIFont : MonoBehaviour
{
	public Font dynamicFont;
}
