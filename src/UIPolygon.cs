/*
 * Declares a Unity UI Graphic subclass that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPolygon : Graphic {
}
