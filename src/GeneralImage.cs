/*
 * Holds the image list and layout element that LivePackView sets the sprite and height on.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class GeneralImage : MonoBehaviour
{
    public List<Image> images;
    public LayoutElement layoutElement;
}
