using Newtonsoft.Json;
using UnityEngine;
using FairyGUI;
using NotificationCenter;
using Scripts.Game;
using Scripts.Utils;
using UnityEngine.Rendering;

public class GuideParameter
{
    public string key;
    public object value;
}

/// <summary>
/// Tutorial step state; the fields marked JsonIgnore are runtime only and are rebuilt, not loaded.
/// </summary>
internal class GuideItem
{
    public int id;
    public string name;
    public GuideCondition condition;
    public int value;
    public int currentValue;
    public int completeCount;
    public bool isComplete;
    public bool isAutoActivate;
    public int textIndex;
    public int arrowIndex;
    public float offsetX;
    public float offsetY;

    /// <summary>
    /// Interface and validator references cannot be serialized, so JSON skips them.
    /// </summary>
    [JsonIgnore] public GObject indicator;
    [JsonIgnore] public Vector2 offset;
    [JsonIgnore] public GuideValidator validator;
}
