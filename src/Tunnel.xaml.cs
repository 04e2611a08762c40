/*
 * A button for one neighboring room. When it is built, it picks its visual states from that room's
 * distances: wumpus in the room or one tunnel away, and pit in the room. Mouse handlers are
 * attached on Loaded and act only when a Page was given. Page's overlay copies pass null, so they
 * stay inert, and the one built with moveOnLoad shows Pressed above its siblings. A left click
 * asks the Page to move into the room.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Wumpus
{
    public partial class Tunnel : UserControl
    {
        public Page Page { get; private set; }
        /// <summary>
        /// Set only by the constructor, so the states reflect the distances when the control is
        /// built; later changes show only once Page builds new tunnels.
        /// </summary>
        public Room Room { 
            get { return room; }
            private set 
            { 
                room = value;
                if (room.WumpusDistance == 0)
                {
                    VisualStateManager.GoToState(this, "Wumpus0", true);
                }
                else if (room.WumpusDistance == 1)
                {
                    VisualStateManager.GoToState(this, "Wumpus1", true);
                }
                else
                {
                    VisualStateManager.GoToState(this, "NoWumpus", true);
                }
                if (room.PitDistance == 0)
                {
                    VisualStateManager.GoToState(this, "Pit0", true);
                }
                else
                {
                    VisualStateManager.GoToState(this, "NoPit", true);
                }
            }
        }

        public Tunnel()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(Tunnel_Loaded);
        }

        void Tunnel_Loaded(object sender, RoutedEventArgs e)
        {
            if (moveOnLoad)
            {
                // A z-index of 1 lifts the pressed copy above the other tunnels in its panel.
                Canvas.SetZIndex(this, 1);
                VisualStateManager.GoToState(this, "Pressed", true);
            }
            HitTestOverlay.MouseEnter += new MouseEventHandler(HitTestOverlay_MouseEnter);
            HitTestOverlay.MouseLeave += new MouseEventHandler(HitTestOverlay_MouseLeave);
            HitTestOverlay.MouseLeftButtonDown += new MouseButtonEventHandler(HitTestOverlay_MouseLeftButtonDown);
        }

        void HitTestOverlay_MouseEnter(object sender, MouseEventArgs e)
        {
            if (Page != null)
            {
                // Reads the distance live when hovered, so this choice can differ from the states
                // fixed at construction.
                VisualStateManager.GoToState(this, this.Room.WumpusDistance == 0 ? "MouseOverWumpus": "MouseOver", true);
            }
        }
        void HitTestOverlay_MouseLeave(object sender, MouseEventArgs e)
        {
            if (Page != null)
            {
                VisualStateManager.GoToState(this, "Normal", true);
            }
        }
        void HitTestOverlay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Page != null)
            {
                Page.MoveToRoom(Room);
            }
        }

        public Tunnel(Page page, Room room) : this(page, room, false) { }
        public Tunnel(Page page, Room room, bool moveOnLoad)
            : this()
        {
            Page = page;
            Room = room;
            // RoomNumber here is this control's label element, not the room's property.
            RoomNumber.Text = room.RoomNumber.ToString();
            this.moveOnLoad = moveOnLoad;
        }

        bool moveOnLoad;
        Room room;
    }
}
