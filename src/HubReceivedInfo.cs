/*
 * Identifies a received hub by name plus playback flag, with equality, hashing and an ordering
 * that puts live entries (false) before playback ones and then sorts by name.
 */
using System;

public class HubReceivedInfo : IComparable<HubReceivedInfo>, IEquatable<HubReceivedInfo> {
    public string name;
    public bool isPlayback;

    public override int GetHashCode() {
        // A null name hashes to 0 whatever the flag.
        if (name == null) {
            return 0;
        }
        return (name + "_" + isPlayback).GetHashCode();
    }

    public int CompareTo(HubReceivedInfo other) {
        if (other.isPlayback != isPlayback) {
            return isPlayback.CompareTo(other.isPlayback);
        }
        return string.Compare(name, other.name);
    }

    public bool Equals(HubReceivedInfo other) {
        if (other.isPlayback != isPlayback) {
            return false;
        }
        return string.Equals(name, other.name);
    }
}
