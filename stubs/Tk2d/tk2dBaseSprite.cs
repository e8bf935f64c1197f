// Stands in for 2D Toolkit's sprites: a sprite picked by id among its collection's sprite names, with color, scale and size; no mesh is drawn.
using System;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
	// [0] center, [1] size, in local units; a blank placeholder has no size.
	public Vector3[] untrimmedBoundsData = { Vector3.zero, Vector3.zero };
}

public class tk2dSpriteCollectionData
{
	public tk2dSpriteDefinition[] spriteDefinitions;

	public tk2dSpriteCollectionData(params string[] spriteNames)
	{
		spriteDefinitions = Array.ConvertAll(spriteNames, n => new tk2dSpriteDefinition { name = n });
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	static readonly tk2dSpriteDefinition blank = new tk2dSpriteDefinition { name = "" };

	public tk2dSpriteCollectionData Collection;
	public int spriteId;
	public Color color { get; set; } = Color.white;
	public Vector3 scale { get; set; } = Vector3.one;

	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			var defs = Collection == null ? null : Collection.spriteDefinitions;
			return defs != null && spriteId >= 0 && spriteId < defs.Length ? defs[spriteId] : blank;
		}
	}

	public int GetSpriteIdByName(string name)
	{
		var defs = Collection == null ? null : Collection.spriteDefinitions;
		if (defs != null)
			for (int i = 0; i < defs.Length; i++)
				if (defs[i] != null && defs[i].name == name) return i;
		return -1;
	}

	public void SetSprite(int newSpriteId)
	{
		spriteId = newSpriteId;
	}

	// Local bounds of the current sprite, scaled by the sprite's scale.
	public Bounds GetBounds()
	{
		var b = CurrentSprite.untrimmedBoundsData;
		var size = Vector3.Scale(b[1], scale);
		return new Bounds(Vector3.Scale(b[0], scale), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions { get; set; }
}

public class tk2dTiledSprite : tk2dBaseSprite
{
	public Vector2 dimensions { get; set; }
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	public Rect ClipRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
}
