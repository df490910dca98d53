using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the game's icon sprites; Collection looks them up by sprite name.
/// </summary>
public class Icons : MonoBehaviour
{
    public static Icons instance;

    [SerializeField]
    private List<Sprite> list;

    public List<Sprite> List { get { return list; } }

    private void Awake()
    {
        instance = this;
    }
}
