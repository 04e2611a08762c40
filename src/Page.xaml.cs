/*
 * Runs a maze game on a fixed 20-room cave. BuildWorld takes the current level's definition,
 * relabels the shared tunnel list through that level's letter string, and places the pit, the
 * wumpus and the player. The WumpusRoom and PitRoom setters give every room its hop count to each,
 * and Tunnel controls read those counts when CurrentRoom rebuilds the tunnel panel. A click goes
 * through MoveToRoom, which shows a pressed overlay; half a second later MoveToRoomPartTwo moves
 * the wumpus and decides between pit, kill and death. The shared timer field dt orders these steps
 * and blocks new moves while it is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Wumpus
{
    public partial class Page : UserControl
    {
        /// <summary>
        /// Holds numRooms + 1 rooms so that room numbers equal list indexes. Index 0 is never
        /// joined, because the letter mapping yields only 1 to 20, and the distance loops start at
        /// 1.
        /// </summary>
        public List<Room> Rooms { get; private set; }
        private int numRooms = 20;
        /// <summary>
        /// One two-way tunnel between two 1-based positions, which are turned into room numbers
        /// through a level's Offset before use.
        /// </summary>
        struct TunnelDef
        {
            public int From { get; private set; }
            public int To { get; private set; }
            public TunnelDef(int from, int to) : this()
            {
                From = from;
                To = to;
            }
        }
        /// <summary>
        /// The cave's shape is shared by every level; only the room numbers at its ends change,
        /// through each level's Offset.
        /// </summary>
        TunnelDef[] tunnelDefs = new TunnelDef[] {
            new TunnelDef(1,6),
            new TunnelDef(1,8),
            new TunnelDef(1,19),
            new TunnelDef(2,3),
            new TunnelDef(2,7),
            new TunnelDef(2,8),
            new TunnelDef(3,5),
            new TunnelDef(3,6),
            new TunnelDef(4,6),
            new TunnelDef(4,9),
            new TunnelDef(4,17),
            new TunnelDef(5,9),
            new TunnelDef(5,10),
            new TunnelDef(7,10),
            new TunnelDef(7,20),
            new TunnelDef(8,14),
            new TunnelDef(9,11),
            new TunnelDef(10,15),
            new TunnelDef(11,15),
            new TunnelDef(11,16),
            new TunnelDef(12,15),
            new TunnelDef(12,18),
            new TunnelDef(12,20),
            new TunnelDef(13,14),
            new TunnelDef(13,18),
            new TunnelDef(13,19),
            new TunnelDef(14,20),
            new TunnelDef(16,17),
            new TunnelDef(16,18),
            new TunnelDef(17,19),
        };
        /// <summary>
        /// Start, Wumpus and Pit index Rooms directly, so they are final room numbers. Offset only
        /// relabels tunnel ends, and Clue appears in the victory text.
        /// </summary>
        struct LevelDef
        {
            public int Start { get; set; }
            public int Wumpus { get; set; }
            public int Pit { get; set; }
            public string Offset { get; set; }
            public string Clue { get; set; }
        }
        LevelDef[] levelDefs = new LevelDef[]
        {
            new LevelDef
            {
                Offset = "JFNALBGTSMERKDHPIQCO",
                Start = 19,
                Pit = 1,
                Wumpus = 2,
                Clue = "Traveling, called Alaskan city loft (7)",
            },
            new LevelDef
            {
                Offset = "ANDOGJMETIPHFRKCSBLQ",
                Start = 14,
                Pit = 6,
                Wumpus = 2,
                Clue = "Clerks into crazy connections (10)",
            },
            new LevelDef
            {
                Offset = "LFNTAIOCMHBSGJDPEQRK",
                Start = 18,
                Pit = 1,
                Wumpus = 2,
                Clue = "Partner for having a ball (4)",
            },
            new LevelDef
            {
                Offset = "NQHCSJBRIPDKETFAMLOG",
                Start = 14,
                Pit = 3,
                Wumpus = 2,
                Clue = "Coins a funny card game (6)",
            },
            new LevelDef
            {
                Offset = "SOCNEKLJTRGBQAFMIPDH",
                Start = 9,
                Pit = 19,
                Wumpus = 2,
                Clue = "Constant in ocean photography style (5)",
            },
            new LevelDef
            {
                Offset = "FLGBRKNDQOJSCMEHPATI",
                Start = 3,
                Pit = 15,
                Wumpus = 2,
                Clue = "Eye liner concerning Ms. Turner (6)",
            },
        };
        /// <summary>
        /// Index into levelDefs. Only FallPartTwo advances it, and nothing here resets it.
        /// </summary>
        private int level = 0;

        public Page()
        {
            InitializeComponent();
            Loaded += Page_Loaded;
            SizeChanged += Page_SizeChanged;
        }

        /// <summary>
        /// Clips drawing to the control's new size, so anything placed outside it is cut off.
        /// </summary>
        private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RectangleGeometry rect = new RectangleGeometry();
            rect.Rect = new Rect(0, 0, e.NewSize.Width, e.NewSize.Height);
            Clip = rect;
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            BuildWorld();
        }

        /// <summary>
        /// Replaces every room, so rooms and Tunnel controls from the previous level are dropped.
        /// The order matters: tunnels must exist before the distance setters search them, and both
        /// distances must be set before CurrentRoom builds Tunnel controls that read them.
        /// </summary>
        private void BuildWorld()
        {
            LevelDef L = levelDefs[level];
            Rooms = new List<Room>(numRooms+1);
            for (int i = 0; i < numRooms + 1; i++)
            {
                Rooms.Add(new Room(i));
            }
            foreach (TunnelDef t in tunnelDefs)
            {
                // Letter minus 'A' plus one gives the room. For example, in the first level,
                // tunnel (1,6) has Offset[0] = 'J', so 74 - 65 + 1 = 10, and Offset[5] = 'B',
                // giving 2; rooms 10 and 2 are joined.
                int fromIndex = L.Offset[t.From - 1] - 65 + 1;
                int toIndex = L.Offset[t.To - 1] - 65 + 1;
                // Inserting both directions makes every tunnel usable from either end.
                InsertTunnel(Rooms[fromIndex].Tunnels, Rooms[toIndex]);
                InsertTunnel(Rooms[toIndex].Tunnels, Rooms[fromIndex]);
            }
            PitRoom = Rooms[L.Pit];
            WumpusRoom = Rooms[L.Wumpus];
            CurrentRoom = Rooms[L.Start];
            // Set now but seen only once the victory state shows it.
            VictoryText.Text = "The Wumpus' dying words were cryptic:\r\n" + L.Clue;
        }

        /// <summary>
        /// Keeps a tunnel list sorted ascending by room number, which fixes the order of the tunnel
        /// buttons. For example, inserting 5 into [2, 7] stops at index 1 and gives [2, 5, 7]; an
        /// equal number goes before the existing one.
        /// </summary>
        private void InsertTunnel(List<Room> tunnels, Room room)
        {
            int i = 0;
            while (i < tunnels.Count && tunnels[i].RoomNumber < room.RoomNumber)
            {
                ++i;
            }
            tunnels.Insert(i, room);
        }

        /// <summary>
        /// Each set redraws the tunnel buttons from scratch, and the new Tunnel controls capture
        /// the neighbors' distances as they are at this moment.
        /// </summary>
        public Room CurrentRoom
        {
            get { return currentRoom; }
            set
            {
                currentRoom = value;
                RoomNumber.Text = "Room # " + currentRoom.RoomNumber.ToString();
                Tunnels.Children.Clear();
                foreach (Room tunnelTo in currentRoom.Tunnels)
                {
                    Tunnels.Children.Add(new Tunnel(this, tunnelTo));
                }
            }
        }

        /// <summary>
        /// Setting this recomputes every room's WumpusDistance as a hop count from the wumpus; null
        /// leaves them all at -1.
        /// </summary>
        public Room WumpusRoom
        {
            get{ 
                return wumpusRoom;
            }
            set
            {
                wumpusRoom = value;
                // Erase existing distances
                for (int i = 1; i < Rooms.Count; i++)
                {
                    Rooms[i].WumpusDistance = -1;
                }
                // Set the new current room as distance 0
                if (wumpusRoom != null)
                {
                    wumpusRoom.WumpusDistance = 0;
                }
                // For each room X with undefined distance
                // If one of the tunnels from X got its distance in the previous sweep, X's
                // distance is tunnel's distance + 1
                bool changed = true;
                // Sweep d marks only rooms next to one at exactly d. A room marked during the
                // sweep holds d+1, so marks don't cascade within one sweep, and each sweep adds
                // one ring. For example, if room 2 holds the wumpus and has tunnels to 3 and 7,
                // sweep 0 gives both 1. The loop stops after a sweep with no change, and
                // unreachable rooms keep -1.
                for (int distance = 0; changed; distance++)
                {
                    changed = false;
                    for (int i = 1; i < Rooms.Count; i++)
                    {
                        if (Rooms[i].WumpusDistance == -1)
                        {
                            foreach (Room tunnelTo in Rooms[i].Tunnels)
                            {
                                if (tunnelTo.WumpusDistance == distance)
                                {
                                    Rooms[i].WumpusDistance = tunnelTo.WumpusDistance +1;
                                    changed = true;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same ring-by-ring search as WumpusRoom. The value must not be null, since its
        /// PitDistance is written directly.
        /// </summary>
        public Room PitRoom
        {
            get{ 
                return pitRoom;
            }
            set
            {
                pitRoom = value;
                // Erase existing distances
                for (int i = 1; i < Rooms.Count; i++)
                {
                    Rooms[i].PitDistance = -1;
                }
                // Set the new pitRoom as distance 0
                pitRoom.PitDistance = 0;
                // For each room X with undefined distance
                // If one of the tunnels from X got its distance in the previous sweep, X's
                // distance is tunnel's distance + 1
                bool changed = true;
                for (int distance = 0; changed; distance++)
                {
                    changed = false;
                    for (int i = 1; i < Rooms.Count; i++)
                    {
                        if (Rooms[i].PitDistance == -1)
                        {
                            foreach (Room tunnelTo in Rooms[i].Tunnels)
                            {
                                if (tunnelTo.PitDistance == distance)
                                {
                                    Rooms[i].PitDistance = tunnelTo.PitDistance +1;
                                    changed = true;
                                }
                            }
                        }
                    }
                }
            }
        }
        
        public void MoveToRoom(Room room)
        {
            // A click during a fall is ignored: its move would take the timer field from the fall.
            if (dt != null)
            {
                return;
            }
            // Builds a copy of the tunnel panel with the same layout on top of it. Its tunnels get
            // no Page, so they ignore the mouse, and only the chosen one is flagged to show as
            // pressed.
            StackPanel tunnelsOverlay = new StackPanel();
            tunnelsOverlay.Margin = Tunnels.Margin;
            tunnelsOverlay.Orientation = Tunnels.Orientation;
            tunnelsOverlay.HorizontalAlignment = Tunnels.HorizontalAlignment;
            tunnelsOverlay.VerticalAlignment = Tunnels.VerticalAlignment;
            tunnelsOverlay.Width = Tunnels.Width;
            tunnelsOverlay.Height = Tunnels.Height;
            foreach (Tunnel tunnel in Tunnels.Children)
            {
                tunnelsOverlay.Children.Add(new Tunnel(null, tunnel.Room, tunnel.Room == room));
            }
            // Added as the last child, which MoveToRoomPartTwo relies on when it removes the final
            // child of LayoutRoot.
            LayoutRoot.Children.Add(tunnelsOverlay);
            // The move resolves on the first tick, 0.5 s later; clearing dt there lets MoveToRoom
            // accept clicks again.
            dt = new DispatcherTimer();
            dt.Interval = TimeSpan.FromSeconds(0.5);
            dt.Tick += delegate { 
                // Delay to next phase by at least one tick... 
                dt.Stop();
                dt = null; 
                MoveToRoomPartTwo(room); 
            };
            dt.Start();
        }

        /// <summary>
        /// Shared by the move and fall sequences. While it is non-null a step is pending; each tick
        /// handler stops and clears it before calling the next step.
        /// </summary>
        DispatcherTimer dt = null;

        private void MoveToRoomPartTwo(Room room)
        {
            // Captured before the wumpus moves. Entering the room it just left kills the wumpus,
            // while entering the room it moves into kills the player.
            Room initialWumpusRoom = WumpusRoom;
            // Removes the pressed overlay that MoveToRoom added.
            LayoutRoot.Children.RemoveAt(LayoutRoot.Children.Count-1);
            if (wumpusRoom != null)
            {
                int tunnelCount = WumpusRoom.Tunnels.Count;
                // r.Next(n) returns 0 to n-1, so the wumpus takes one of its tunnels at random,
                // and the setter recomputes all distances.
                WumpusRoom = WumpusRoom.Tunnels[r.Next(tunnelCount)];
            }
            // The branches are checked in order, so the pit takes priority over both wumpus
            // outcomes.
            if (room == pitRoom)
            {
                // Die in a pit - fall to next level.
                VisualStateManager.GoToState(this, "FallingTop", true);
                VisualStateManager.GoToState(this, "Alive", true);
                // Setting dt again keeps MoveToRoom ignoring clicks until FallPartTwo runs.
                dt = new DispatcherTimer();
                dt.Interval = TimeSpan.FromSeconds(0.5);
                dt.Tick += (sender, e) =>
                {
                    dt.Stop();
                    dt = null;
                    FallPartTwo();
                };
                dt.Start();
            }
            else if (room == initialWumpusRoom)
            {
                VisualStateManager.GoToState(this, "WumpusDead", true);
                // Clearing the wumpus sets every WumpusDistance to -1. Later moves then skip the
                // wumpus step and both wumpus branches.
                WumpusRoom = null;
            }
            else if (room.WumpusDistance == 0)
            {
                // Die in Wumpus's room
                VisualStateManager.GoToState(this, "Dead", true);
            }
            // Runs in every branch; in the pit case, FallPartTwo's BuildWorld later replaces these
            // rooms.
            CurrentRoom = room;
        }

        /// <summary>
        /// Single generator shared by all wumpus moves.
        /// </summary>
        Random r = new Random();

        private void FallPartTwo()
        {
            // Reaching the pit on the last level, or again after it, ends the game and shows the
            // victory grid with the clue set by BuildWorld.
            ++level;
            if (level >= levelDefs.Length)
            {
                // Victory!
                VisualStateManager.GoToState(this, "Fallen", true);
            }
            else
            {
                // Next level! make the change.
                BuildWorld();
                // FallingBottom is entered without transitions, and FallPartThree switches to
                // NotFalling 0.25 s later.
                VisualStateManager.GoToState(this, "FallingBottom", false);
                dt = new DispatcherTimer();
                dt.Interval = TimeSpan.FromSeconds(0.25);
                dt.Tick += (sender, e) =>
                {
                    dt.Stop();
                    dt = null;
                    FallPartThree();
                };
                dt.Start();
            }
        }
        /// <summary>
        /// Last step of a fall; its tick already cleared dt, so moves are accepted again.
        /// </summary>
        private void FallPartThree()
        {
            VisualStateManager.GoToState(this, "NotFalling", true);
        }

        /// <summary>
        /// Backing fields for the room properties; wumpusRoom is null once the wumpus is killed.
        /// </summary>
        private Room currentRoom;
        private Room wumpusRoom;
        private Room pitRoom;
    }
}
