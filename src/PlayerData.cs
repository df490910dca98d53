/*
 * Connection type stored as an int, account id and location ids.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerData {
    public int connection;
    public string connectionId;
    public string[] locations;
}
