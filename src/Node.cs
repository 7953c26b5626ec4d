/*
 * Holds a NodeType with name and value strings, comparing nodes field by field so equal triples
 * agree in hashing, Equals and the == and != operators.
 */
using UnityEngine;
using System;

public struct Node : System.IEquatable<Node>
{
    public NodeType type;
    public string name;
    public string value;
    public Node(NodeType t, string n, string v)
    {
        type = t;
        name = n;
        value = v;
    }
    /// <summary>
    /// Two-argument form sets the value to an empty string.
    /// </summary>
    public Node(NodeType t, string n) : this(t, n, string.Empty)
    {
    }

    /// <summary>
    /// Combines the three field hashes with XOR, so nodes equal under Equals get equal hashes.
    /// </summary>
    public override int GetHashCode() { return type.GetHashCode() ^ name.GetHashCode() ^ value.GetHashCode(); }

    public override bool Equals(object obj)
    {
        // Null or any non-Node object is never equal.
        if (!(obj is Node))
        {
            return false;
        }
        return Equals((Node)obj);
    }

    public bool Equals(Node other)
    {
        return type == other.type && name == other.name && value == other.value;
    }

    public static bool operator ==(Node node1, Node node2)
    {
        return node1.Equals(node2);
    }

    public static bool operator !=(Node node1, Node node2)
    {
        return !node1.Equals(node2);
    }
}
