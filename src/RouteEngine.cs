using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's road graph: waypoints joined by undirected connections, with obstacles that close
/// the connections they stand on. Static, and cleared by OnLevelWasLoaded between levels.
/// </summary>
public class RouteEngine
{
    public enum Direction
    {
        Top,
        Bottom,
        Left,
        Right
    }

    /// <summary>
    /// A point in screen space. Waypoints of the graph and the temporary points of a character's
    /// path are both Locations; only the waypoints are added to the graph.
    /// </summary>
    public class Location
    {
        public Location(string identifier, Vector2 screenPosition)
        {
            Identifier = identifier;
            Position = screenPosition;
            // The grid cell is rounded from the fractional cell, so a cell centre from
            // Grid.GetScreenCenterPosition gives back its own cell.
            GridPosX = Mathf.RoundToInt(GridCoord.x);
            GridPosY = Mathf.RoundToInt(GridCoord.y);
        }

        public string Identifier { get; protected set; }

        /// <summary>
        /// Setting the position does not move GridPosX and GridPosY; the editor sets those itself.
        /// </summary>
        public Vector2 Position { get; set; }

        public int GridPosX { get; protected set; }

        public int GridPosY { get; protected set; }

        /// <summary>
        /// Fractional cell coordinates of Position, e.g. (4.5, 7) halfway between two cell centres.
        /// </summary>
        public Vector2 GridCoord
        {
            get { return Grid.FromScreenSpace(Position); }
        }

        /// <summary>
        /// Saved games keep a character's ends as "identifier|x|y" (SingleReferenceAttribute calls
        /// these two by name); a waypoint of the graph loads back as itself.
        /// </summary>
        public string Serialize()
        {
            return Identifier + '|' + Vector2Attribute.Serialize(Position);
        }

        public static object Deserialize(string s)
        {
            string[] split = s.Split('|');
            Location waypoint = FindLocation(split[0]);
            if (waypoint != null)
            {
                return waypoint;
            }
            return new Location(split[0], Vector2Attribute.Deserialize(split[1] + '|' + split[2]));
        }
    }

    /// <summary>
    /// A road between two locations, walked both ways; Weight is its length in screen units.
    /// </summary>
    public class Connection
    {
        public Connection(Location a, Location b, int weight)
        {
            A = a;
            B = b;
            Weight = weight;
        }

        public Location A { get; protected set; }

        public Location B { get; protected set; }

        public int Weight { get; protected set; }
    }

    /// <summary>
    /// The connections closed by one obstacle building (rock, nomads, crocodile or broken bridge)
    /// until Remove(Obstacle) opens them again.
    /// </summary>
    public class Obstacle
    {
        public Obstacle(IList<Connection> pairs)
        {
            Pairs = pairs;
        }

        public IList<Connection> Pairs { get; private set; }
    }

    private static List<Location> mLocations = new List<Location>();
    private static List<Connection> mConnections = new List<Connection>();
    private static List<Obstacle> mObstacles = new List<Obstacle>();

    public static IEnumerable<Connection> Connections
    {
        get { return mConnections; }
    }

    public static void Add(Location location)
    {
        mLocations.Add(location);
    }

    public static void Add(Connection connection)
    {
        mConnections.Add(connection);
    }

    public static void Remove(Location location)
    {
        mLocations.Remove(location);
    }

    public static void Remove(Connection connection)
    {
        mConnections.Remove(connection);
    }

    /// <summary>
    /// Opens the connections the obstacle closed. An obstacle building that stands on no road has a
    /// null Obstacle, which removes nothing.
    /// </summary>
    public static void Remove(Obstacle obstacle)
    {
        mObstacles.Remove(obstacle);
    }

    /// <summary>
    /// Closes every connection whose road passes within half a cell of the centre of the given
    /// cell, and returns them as one obstacle. Returns null when no road crosses the cell.
    /// </summary>
    public static Obstacle CreateObstacle(int gridPosX, int gridPosY)
    {
        List<Connection> pairs = new List<Connection>();
        foreach (Connection connection in mConnections)
        {
            if (DistanceToRoad(new Vector2(gridPosX, gridPosY), connection) <= 0.5f)
            {
                pairs.Add(connection);
            }
        }

        if (pairs.Count == 0)
        {
            return null;
        }

        Obstacle obstacle = new Obstacle(pairs);
        mObstacles.Add(obstacle);
        return obstacle;
    }

    /// <summary>
    /// Identifiers are compared when asked, not when added, so an identifier changed in the editor
    /// is found under its new name.
    /// </summary>
    public static Location FindLocation(string identifier)
    {
        return mLocations.Find(location => location.Identifier == identifier);
    }

    public static bool Contains(Location location)
    {
        return mLocations.Contains(location);
    }

    /// <summary>
    /// The summed weights of the shortest open path, or int.MaxValue when there is none: the target
    /// is behind an obstacle, or either end is not a node of the graph (null included).
    /// </summary>
    public static int Distance(Location from, Location to)
    {
        int distance;
        if (Contains(to) && CalculateDistances(from, new Dictionary<Location, Location>()).TryGetValue(to, out distance))
        {
            return distance;
        }

        return int.MaxValue;
    }

    /// <summary>
    /// The shortest open path, both ends included; from and to the same node gives just that node.
    /// The list is empty when there is no path (see Distance), and it is a new list each call, so
    /// callers may replace its entries.
    /// </summary>
    public static List<Location> CalculatePath(Location from, Location to)
    {
        Dictionary<Location, Location> previous = new Dictionary<Location, Location>();
        List<Location> path = new List<Location>();
        if (Contains(to) && CalculateDistances(from, previous).ContainsKey(to))
        {
            for (Location location = to; location != from; location = previous[location])
            {
                path.Insert(0, location);
            }
            path.Insert(0, from);
        }

        return path;
    }

    /// <summary>
    /// The nearest node on the given side of a screen point, e.g. below a building's centre for
    /// Direction.Bottom (screen y grows downward). When no node lies on that side, the nearest node
    /// on any side is taken; null only when the graph has no node.
    /// </summary>
    public static Location FindClosestNode(Vector2 screenPosition, Direction side)
    {
        Location closest = null;
        bool closestOnSide = false;
        float closestDistance = float.MaxValue;
        foreach (Location location in mLocations)
        {
            Vector2 offset = location.Position - screenPosition;
            bool onSide = (side == Direction.Top && offset.y <= 0f) || (side == Direction.Bottom && offset.y >= 0f) ||
                          (side == Direction.Left && offset.x <= 0f) || (side == Direction.Right && offset.x >= 0f);
            if ((onSide && !closestOnSide) || (onSide == closestOnSide && offset.sqrMagnitude < closestDistance))
            {
                closest = location;
                closestOnSide = onSide;
                closestDistance = offset.sqrMagnitude;
            }
        }

        return closest;
    }

    /// <summary>
    /// Snaps a point to the road it stands on: the open connection nearest to the point, and of its
    /// two ends the one nearer to the point.
    /// </summary>
    public static Location FindClosestNodeOnRoad(Location point)
    {
        Location closest = null;
        float closestDistance = float.MaxValue;
        foreach (Connection connection in mConnections)
        {
            float distance = DistanceToRoad(point.GridCoord, connection);
            if (!IsBlocked(connection) && distance < closestDistance)
            {
                closestDistance = distance;
                closest = ((connection.A.GridCoord - point.GridCoord).sqrMagnitude <= (connection.B.GridCoord - point.GridCoord).sqrMagnitude) ? connection.A : connection.B;
            }
        }

        return closest;
    }

    /// <summary>
    /// The node nearest a screen point, no more than tolerance cells from it, from which
    /// reachableFrom can still be reached. Null when there is none, e.g. while another obstacle
    /// cuts that part of the roads off from reachableFrom.
    /// </summary>
    public static Location FindClosestAvailableNode(Vector2 screenPosition, Location reachableFrom, float tolerance)
    {
        Vector2 gridCoord = Grid.FromScreenSpace(screenPosition);
        Location closest = null;
        float closestDistance = tolerance;
        // Roads are walked both ways, so the nodes that reach reachableFrom are the ones it reaches.
        foreach (Location location in CalculateDistances(reachableFrom, new Dictionary<Location, Location>()).Keys)
        {
            float distance = (location.GridCoord - gridCoord).magnitude;
            if (distance <= closestDistance)
            {
                closest = location;
                closestDistance = distance;
            }
        }

        return closest;
    }

    /// <summary>
    /// The level argument is unused: every call empties the graph, as the other managers'
    /// OnLevelWasLoaded(-1) do.
    /// </summary>
    public static void OnLevelWasLoaded(int level)
    {
        mLocations.Clear();
        mConnections.Clear();
        mObstacles.Clear();
    }

    private static bool IsBlocked(Connection connection)
    {
        foreach (Obstacle obstacle in mObstacles)
        {
            if (obstacle.Pairs.Contains(connection))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Distance in cells from a grid point to the straight road between the connection's ends.
    /// </summary>
    private static float DistanceToRoad(Vector2 gridCoord, Connection connection)
    {
        Vector2 road = connection.B.GridCoord - connection.A.GridCoord;
        float t = Mathf.Clamp01(Vector2.Dot(gridCoord - connection.A.GridCoord, road) / road.sqrMagnitude);
        return (connection.A.GridCoord + road * t - gridCoord).magnitude;
    }

    /// <summary>
    /// Dijkstra over the open connections from a graph node: the shortest summed weight to every
    /// node it reaches, and in previous the node each one is reached from. Empty when from is not a
    /// node of the graph.
    /// </summary>
    private static Dictionary<Location, int> CalculateDistances(Location from, Dictionary<Location, Location> previous)
    {
        Dictionary<Location, int> distances = new Dictionary<Location, int>();
        List<Location> open = new List<Location>();
        if (Contains(from))
        {
            distances[from] = 0;
            open.Add(from);
        }

        while (open.Count > 0)
        {
            Location current = open[0];
            foreach (Location location in open)
            {
                if (distances[location] < distances[current])
                {
                    current = location;
                }
            }
            open.Remove(current);

            foreach (Connection connection in mConnections)
            {
                Location next = (connection.A == current) ? connection.B : ((connection.B == current) ? connection.A : null);
                int known;
                if (next != null && !IsBlocked(connection) &&
                    (!distances.TryGetValue(next, out known) || distances[current] + connection.Weight < known))
                {
                    distances[next] = distances[current] + connection.Weight;
                    previous[next] = current;
                    if (!open.Contains(next))
                    {
                        open.Add(next);
                    }
                }
            }
        }

        return distances;
    }
}
