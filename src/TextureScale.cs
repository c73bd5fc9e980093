using UnityEngine;

/// <summary>
/// Resizes a texture in place.
/// </summary>
public static class TextureScale
{
	/// <summary>
	/// Scales the texture to newWidth x newHeight; each new pixel blends the four source pixels
	/// around its position. The corners map onto the source corners.
	/// </summary>
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		int oldWidth = tex.width;
		int oldHeight = tex.height;
		if (oldWidth <= 0 || oldHeight <= 0 || newWidth <= 0 || newHeight <= 0) return;

		Color[] oldColors = tex.GetPixels();
		Color[] newColors = new Color[newWidth * newHeight];

		float ratioX = newWidth > 1 ? (float)(oldWidth - 1) / (newWidth - 1) : 0f;
		float ratioY = newHeight > 1 ? (float)(oldHeight - 1) / (newHeight - 1) : 0f;

		for (int y = 0; y < newHeight; ++y)
		{
			float sourceY = y * ratioY;
			int y0 = Mathf.FloorToInt(sourceY);
			int y1 = System.Math.Min(y0 + 1, oldHeight - 1);
			float fracY = sourceY - y0;

			for (int x = 0; x < newWidth; ++x)
			{
				float sourceX = x * ratioX;
				int x0 = Mathf.FloorToInt(sourceX);
				int x1 = System.Math.Min(x0 + 1, oldWidth - 1);
				float fracX = sourceX - x0;

				Color bottom = Color.Lerp(oldColors[y0 * oldWidth + x0], oldColors[y0 * oldWidth + x1], fracX);
				Color top = Color.Lerp(oldColors[y1 * oldWidth + x0], oldColors[y1 * oldWidth + x1], fracX);
				newColors[y * newWidth + x] = Color.Lerp(bottom, top, fracY);
			}
		}

		tex.Resize(newWidth, newHeight);
		tex.SetPixels(newColors);
		tex.Apply();
	}
}
