/*
 * Serializable friend entry for one connection type: id, name, avatar URL and texture, and
 * location ids from server replies.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class FriendConnection {
    public ConnectionType connection;
    public string connectionId;
    public string name;
    public string imageUrl;

    public Texture2D image;

    public string[] locations;
    public string currentLocation;
}
