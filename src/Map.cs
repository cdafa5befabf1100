/*
 * Map.build walks the parts once: each Road links the nodes at its two ends, and _nodeAt reuses a
 * node whose position matches under Func.equal_Vector2, so roads that meet share a node. Doors are
 * only collected during that pass and tied to nodes afterwards, once every road node exists.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The walkable graph of a scene: a node at each road end (ends that meet share a node), a link
/// along each road, and each door tied to the nodes nearest its two sides.
/// </summary>
public class Map
{
    public class Node
    {
        public Vector2 position;
        public bool obstructed;
        public List<Node> links = new List<Node>();
    }

    public List<Node> nodes = new List<Node>();

    public static Map build(IEnumerable<Part> parts)
    {
        Map map = new Map();
        List<MainGameParts.Door> doors = new List<MainGameParts.Door>();
        foreach (Part part in parts)
        {
            Road road = part as Road;
            if (road != null)
            {
                Node a = map._nodeAt(road.left);
                Node b = map._nodeAt(road.right);
                // Skips self-links from a road whose ends coincide, and duplicate links from two
                // roads joining the same nodes.
                if (a != b && !a.links.Contains(b))
                {
                    a.links.Add(b);
                    b.links.Add(a);
                }
            }
            else if (part is MainGameParts.Door)
            {
                doors.Add(part as MainGameParts.Door);
            }
        }
        foreach (MainGameParts.Door door in doors)
        {
            Vector2 p = door.transform.position;
            // The side points lie half the width left and right along x; a door at (10,0) with
            // width 2 looks up (9,0) and (11,0). Both nodes are null when there are no roads.
            door.leftNode = map._nearest(p - new Vector2(door.width * 0.5f, 0));
            door.rightNode = map._nearest(p + new Vector2(door.width * 0.5f, 0));
        }
        return map;
    }

    private Node _nodeAt(Vector2 p)
    {
        Node n = nodes.Find(x => Func.equal_Vector2(x.position, p));
        if (n == null)
        {
            n = new Node();
            n.position = p;
            nodes.Add(n);
        }
        return n;
    }

    private Node _nearest(Vector2 p)
    {
        Node best = null;
        foreach (Node n in nodes)
        {
            // On a tie the earlier node stays.
            if (best == null || (n.position - p).magnitude < (best.position - p).magnitude)
                best = n;
        }
        return best;
    }
}
