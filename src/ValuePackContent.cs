/*
 * A MonoBehaviour base for value pack UI content that keeps the last pack passed to UpdateContent.
 * The generic subclass also keeps that pack typed as T.
 */
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using UnityEngine;
using UnityEngine.UI;

public class ValuePackContent : MonoBehaviour
{
    protected ValuePackData _rawData;
    public ValuePackData RawData
    {
        get
        {
            return _rawData;
        }
    }
    public RectMask2D mask;
    /// <summary>
    /// Empty virtual hooks for subclasses to override.
    /// </summary>
    protected virtual void Awake() { }
    protected virtual void Start() { }

    public virtual void UpdateContent(ValuePackData data)
    {
        _rawData = data;
    }

    public virtual void OnDestroy() { }

    public virtual void StartBuyAnimation(Person person) { }
}

public class ValuePackContent<T> : ValuePackContent where T : ValuePackData
{
    protected T _data;
    public T Data
    {
        get
        {
            return _data;
        }
    }

    public override void UpdateContent(ValuePackData data)
    {
        base.UpdateContent(data);
        // Because of `as`, a pack of another type leaves Data null while RawData still holds it.
        _data = data as T;
    }
}
