/*
 * Draws a horizontal band of a sprite as one quad, spanning between two width fractions with
 * texture coordinates cropped to match. Setting either fraction marks the graphic dirty so the
 * mesh is rebuilt.
 */
using UnityEngine.UI;
using UnityEngine;

[ExecuteInEditMode]
public class SlicedSprite : Graphic
{
	public Sprite sprite;
	[SerializeField] private float fillA_ = 0;
	public float fillA { get { return fillA_; } set { fillA_ = value; SetAllDirty(); } }
	[SerializeField] private float fillB_ = 1;
	public float fillB { get { return fillB_; } set { fillB_ = value; SetAllDirty(); } }

	public override Texture mainTexture { get { return sprite == null ? s_WhiteTexture : sprite.texture; } }

	protected override void OnPopulateMesh(VertexHelper vh)
	{
		var bounds = GetPixelAdjustedRect();
		var texture = mainTexture;
		// With no sprite the whole white texture is sampled.
		var spriteBounds = sprite == null ? new Rect(0, 0, texture.width, texture.height) : sprite.rect;
		var vertex = new UIVertex[4];

		for (var i = 0; i < 4; i++)
		{
			vertex[i] = UIVertex.simpleVert;
			// Vertices are pure white, so the Graphic's color is not applied by this mesh.
			vertex[i].color = Color.white;
		}

		// The two fractions may come in either order and are clamped to 0..1. For example, fillA
		// 0.75 and fillB 0.25 on a 200-wide rect span xMin+50 to xMin+150.
		var f1 = Mathf.Min(fillA_, fillB_);
		var f2 = Mathf.Max(fillA_, fillB_);
		f1 = System.Math.Max(f1, 0);
		f2 = System.Math.Min(f2, 1);

		vertex[0].position = new Vector2(bounds.xMin + bounds.width * f1, bounds.yMin);
		vertex[1].position = new Vector2(bounds.xMin + bounds.width * f2, bounds.yMin);
		vertex[2].position = new Vector2(bounds.xMin + bounds.width * f2, bounds.yMax);
		vertex[3].position = new Vector2(bounds.xMin + bounds.width * f1, bounds.yMax);

		// Texture coordinates apply the same fractions to the sprite's own rect in texture pixels,
		// so the visible part of the sprite is not stretched.
		vertex[0].uv0 = new Vector2((spriteBounds.xMin + spriteBounds.width * f1) / texture.width, spriteBounds.yMin / texture.height);
		vertex[1].uv0 = new Vector2((spriteBounds.xMin + spriteBounds.width * f2) / texture.width, spriteBounds.yMin / texture.height);
		vertex[2].uv0 = new Vector2((spriteBounds.xMin + spriteBounds.width * f2) / texture.width, spriteBounds.yMax / texture.height);
		vertex[3].uv0 = new Vector2((spriteBounds.xMin + spriteBounds.width * f1) / texture.width, spriteBounds.yMax / texture.height);

		vh.Clear();
		vh.AddUIVertexQuad(vertex);
	}
}
