using FairyGUI;
using UnityEngine;

/// <summary>
/// Shows a 3D model in a UI holder: the model sits under a root object that the holder wraps,
/// placed over the background image. The root stands far from the level, so the model touches
/// nothing there.
/// </summary>
public class RenderImage
{
    private GGraph _holder;
    private GameObject _root;
    private GoWrapper _wrapper;

    public RenderImage(GGraph holder)
    {
        _holder = holder;
        _root = new GameObject("RenderImage");
        _root.transform.position = new Vector3(0, -1000, 0);
        _wrapper = new GoWrapper(_root);
        _holder.SetNativeObject(_wrapper);
    }

    public void SetBackground(GObject image)
    {
        _holder.xy = image.xy;
        _holder.SetSize(image.width, image.height);
    }

    /// <summary>
    /// Keeps the local position, scale and rotation the model already has.
    /// </summary>
    public void SetModel(GameObject model)
    {
        model.transform.SetParent(_root.transform, false);
    }

    public void Dispose()
    {
        _wrapper.Dispose();
        Object.Destroy(_root);
    }
}
