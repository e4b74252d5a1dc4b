using UnityEngine;
using Desktopia;
using System.IO;
using UnityEngine.UI;

public class DragDrop : MonoBehaviour
{
    [SerializeField] private RawImage image;
    // The texture of the last drop, released when the next drop replaces it.
    private Texture2D _droppedTexture;

    void Start()
    {
        Files.DragDrop.AddCallback(OnDragDrop);
    }

    private void OnDragDrop(string[] files, Vector2 point)
    {
        var binary = File.ReadAllBytes(files[0]);
        Destroy(_droppedTexture);
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(binary);
        image.texture = texture;
        _droppedTexture = texture;
    }
}
