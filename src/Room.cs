/*
 * A numbered cave node holding its neighbor list and its hop counts to the wumpus and the pit,
 * which Page computes.
 */
using System.Collections.Generic;

namespace Wumpus
{
    public class Room
    {
        public int RoomNumber { get; private set; }
        public int WumpusDistance { get; internal set; }
        public int PitDistance { get; internal set; }
        public List<Room> Tunnels { get; private set; }

        public Room(int roomNumber)
        {
            RoomNumber = roomNumber;
            Tunnels = new List<Room>();
        }
    }
}
