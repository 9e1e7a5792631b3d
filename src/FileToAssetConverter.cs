using System.IO;
using UnityEngine;

/// <summary>
/// Builds assets from files on disk at runtime.
/// </summary>
public static class FileToAssetConverter
{
    /// <summary>
    /// Reads the image at _path into a sprite covering the whole texture, pivot in the centre.
    /// Null when the file is missing or is not an image.
    /// </summary>
    public static Sprite LoadNewSprite(string _path, float _pixelsPerUnit, SpriteMeshType _meshType)
    {
        if (!File.Exists(_path))
        {
            return null;
        }

        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(File.ReadAllBytes(_path)))
        {
            return null;
        }

        Rect rect = new Rect(0, 0, texture.width, texture.height);
        return Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f), _pixelsPerUnit, 0, _meshType);
    }
}
