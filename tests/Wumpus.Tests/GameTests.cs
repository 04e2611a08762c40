using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Silverlight;
using Xunit;

namespace Wumpus.Tests
{
    /// <summary>
    /// Drives the game as the plug-in does: App started and shown, mouse events on a Tunnel's
    /// HitTestOverlay, timers fired through the stand-in runtime without waiting.
    /// </summary>
    public class GameTests
    {
        /// <summary>
        /// Plugin.Start drops the timers of any game started before, so a test that starts several
        /// games in a row never fires a stale game's timer.
        /// </summary>
        private static Page Start()
        {
            var app = new App();
            Plugin.Start(app);
            return (Page)app.RootVisual;
        }

        /// <summary>
        /// Cast throws InvalidCastException if the row holds anything but Tunnels; it serves both
        /// the page's Tunnels panel and the panel of copies a click adds.
        /// </summary>
        private static Tunnel[] Buttons(Panel row) => row.Children.Cast<Tunnel>().ToArray();
        private static Tunnel[] Buttons(Page page) => Buttons((StackPanel)page.FindName("Tunnels"));
        /// <summary>
        /// Single throws unless exactly one shown button leads to the room, so a wrong room number
        /// fails the test at once.
        /// </summary>
        private static Tunnel Button(Page page, int room) => Buttons(page).Single(t => t.Room.RoomNumber == room);
        /// <summary>
        /// Mouse events are raised on HitTestOverlay, the element of a Tunnel that sits under the
        /// pointer.
        /// </summary>
        private static FrameworkElement Overlay(Tunnel tunnel) => (FrameworkElement)tunnel.FindName("HitTestOverlay");
        private static void Click(Page page, int room) => Plugin.MouseLeftButtonDown(Overlay(Button(page, room)));
        private static string Text(UserControl control, string name) => ((TextBlock)control.FindName(name)).Text;
        private static Grid LayoutRoot(Page page) => (Grid)page.FindName("LayoutRoot");

        /// <summary>
        /// Groups with no current state are skipped, so the text lists only the groups set so far,
        /// in the order they are held; for example "Wumpus1 Pit0" is two groups, "" is none.
        /// </summary>
        private static string States(UserControl control) =>
            string.Join(" ", VisualStateManager.GetVisualStateGroups(control.Content)
                .Select(g => g.CurrentState?.Name).Where(n => n != null));

        /// <summary>
        /// FireNextTimer(false) never sleeps, and a fired timer stays started until Stop is called,
        /// so this loop ends only once every running timer has stopped.
        /// </summary>
        private static void RunTimers()
        {
            while (Plugin.FireNextTimer(false)) { }
        }

        /// <summary>Starts a new game and does act until it returns true, a bounded number of times.</summary>
        private static Page Until(Func<Page, bool> act)
        {
            // Up to 200 fresh games; act sets up each one and reports whether the wanted move
            // happened, and the exception ends the test if none did.
            for (int tries = 0; tries < 200; tries++)
            {
                Page page = Start();
                if (act(page)) return page;
            }
            throw new Exception("the Wumpus never made the move");
        }

        [Fact]
        public void StartBuildsLevelOneAndShowsItsRoom()
        {
            Page page = Start();

            // Level one starts in room 19 with buttons for rooms 1, 5 and 12, the pit in room 1
            // and the Wumpus in room 2.
            Assert.Equal("Room # 19", Text(page, "RoomNumber"));
            Assert.Equal(new[] { "1", "5", "12" }, Buttons(page).Select(t => Text(t, "RoomNumber")));
            Assert.Same(page.Rooms[19], page.CurrentRoom);
            Assert.Equal(0, page.Rooms[1].PitDistance);
            Assert.Equal(0, page.Rooms[2].WumpusDistance);
            foreach (Room room in page.Rooms.Skip(1))
            {
                // Every room's tunnels are listed in ascending room number and lead both ways.
                Assert.Equal(room.Tunnels.OrderBy(r => r.RoomNumber), room.Tunnels);
                Assert.All(room.Tunnels, other => Assert.Contains(room, other.Tunnels));
                Assert.True(room.PitDistance >= 0 && room.WumpusDistance >= 0);
            }
            // With every tunnel listed at both of its ends, 60 ends make 30 tunnels.
            Assert.Equal(60, page.Rooms.Sum(r => r.Tunnels.Count));
        }

        [Fact]
        public void ButtonsHintAtTheWumpusAndThePit()
        {
            Page page = Start();

            // Button 1 leads to the pit (Pit0) one room from the Wumpus (Wumpus1); the other two
            // buttons hint at neither.
            Assert.Equal("Wumpus1 Pit0", States(Button(page, 1)));
            Assert.Equal("NoWumpus NoPit", States(Button(page, 5)));
            Assert.Equal("NoWumpus NoPit", States(Button(page, 12)));
        }

        [Fact]
        public void HoverShowsMouseOverAndOverTheWumpusItsOwnState()
        {
            Page page = Start();
            // After the Wumpus is moved, the hint groups still show what they showed at start, so
            // button 5 reads NoWumpus; only the hover state tells that the Wumpus is behind it.
            page.WumpusRoom = page.Rooms[5];

            Plugin.MouseEnter(Overlay(Button(page, 1)));
            Assert.Equal("MouseOver Wumpus1 Pit0", States(Button(page, 1)));
            Plugin.MouseLeave(Overlay(Button(page, 1)));
            // Leaving sets Normal rather than clearing the group, so the first group keeps a
            // current state from now on.
            Assert.Equal("Normal Wumpus1 Pit0", States(Button(page, 1)));
            Plugin.MouseEnter(Overlay(Button(page, 5)));
            Assert.Equal("MouseOverWumpus NoWumpus NoPit", States(Button(page, 5)));
        }

        [Fact]
        public void ClickShowsPressedCopiesThenMovesAfterTheDelay()
        {
            Page page = Start();
            Room wumpusBefore = page.WumpusRoom;

            // A click adds a panel of copies as LayoutRoot's last child, with no Page; the chosen
            // copy shows Pressed and sits above the rest at ZIndex 1, and the player stays put
            // until the timer.
            Click(page, 5);
            var copies = (StackPanel)LayoutRoot(page).Children.Last();
            Assert.All(Buttons(copies), copy => Assert.Null(copy.Page));
            Tunnel chosen = Buttons(copies).Single(t => t.Room == page.Rooms[5]);
            Assert.Equal("Pressed NoWumpus NoPit", States(chosen));
            Assert.Equal(1, Canvas.GetZIndex(chosen));
            Assert.Same(page.Rooms[19], page.CurrentRoom);

            // One tick finishes the move: the copies go, the Wumpus steps to a room next to its
            // old one, room 5 is shown with its own buttons, no page state is set and no timer is
            // left.
            Assert.True(Plugin.FireNextTimer(false));
            Assert.DoesNotContain(copies, LayoutRoot(page).Children);
            Assert.Contains(page.WumpusRoom, wumpusBefore.Tunnels);
            Assert.Same(page.Rooms[5], page.CurrentRoom);
            Assert.Equal("Room # 5", Text(page, "RoomNumber"));
            Assert.Equal(page.Rooms[5].Tunnels, Buttons(page).Select(t => t.Room));
            Assert.Equal("", States(page));
            Assert.False(Plugin.FireNextTimer(false));
        }

        [Fact]
        public void OutcomesAreTheFallTheWumpusKilledAndDeath()
        {
            Page page = Start();
            // Entering room 1, the pit, starts the fall after the delay.
            Click(page, 1);
            Plugin.FireNextTimer(false);
            Assert.Equal("Alive FallingTop", States(page));

            page = Start();
            // Clicking the room the Wumpus is in kills it: no Wumpus room, and every
            // WumpusDistance becomes -1.
            page.WumpusRoom = page.Rooms[5];
            Click(page, 5);
            Plugin.FireNextTimer(false);
            Assert.Equal("WumpusDead", States(page));
            Assert.Null(page.WumpusRoom);
            Assert.All(page.Rooms.Skip(1), room => Assert.Equal(-1, room.WumpusDistance));
            Click(page, 8);
            Plugin.FireNextTimer(false);
            Assert.Null(page.WumpusRoom); // a dead Wumpus no longer moves

            page = Until(p =>
            {
                // The Wumpus is put in room 8 before moving to room 5; the game is retried until
                // its move after the click takes it into room 5 too, which ends in Dead.
                p.WumpusRoom = p.Rooms[8];
                Click(p, 5);
                Plugin.FireNextTimer(false);
                return p.WumpusRoom == p.Rooms[5];
            });
            Assert.Equal("Dead", States(page));
        }

        [Fact]
        public void AfterTheFallTheNextLevelIsBuilt()
        {
            Page page = Start();
            Click(page, 1);
            Plugin.FireNextTimer(false);

            // The second tick builds the next level in room 14 with the fall still shown, the
            // third ends the fall, and then no timer is left.
            Assert.True(Plugin.FireNextTimer(false));
            Assert.Equal("Room # 14", Text(page, "RoomNumber"));
            Assert.Same(page.Rooms[14], page.CurrentRoom);
            Assert.Equal("Alive FallingBottom", States(page));
            Assert.True(Plugin.FireNextTimer(false));
            Assert.Equal("Alive NotFalling", States(page));
            Assert.False(Plugin.FireNextTimer(false));

            // A click while falling leaves no copies over the next level's buttons.
            page = Start();
            // Clicking a button during the fall must not leave its copies over the next level:
            // LayoutRoot ends with as many children as before the first click, and the player is
            // in room 14.
            int children = LayoutRoot(page).Children.Count;
            Click(page, 1);
            Plugin.FireNextTimer(false);
            Plugin.MouseLeftButtonDown(Overlay(Buttons(page)[0]));
            RunTimers();
            Assert.Equal(children, LayoutRoot(page).Children.Count);
            Assert.Same(page.Rooms[14], page.CurrentRoom);
        }

        [Fact]
        public void ThePitOfTheSixthLevelShowsTheVictoryClue()
        {
            Page page = Start();
            var victory = (Grid)page.FindName("grid");

            // Each step takes the button nearest the pit, so every level ends in a fall; the loop
            // stops when the victory grid shows, and 100 clicks at most keep a broken game from
            // looping forever.
            for (int clicks = 0; victory.Visibility == Visibility.Collapsed; clicks++)
            {
                Assert.True(clicks < 100);
                Tunnel nearest = Buttons(page).OrderBy(t => t.Room.PitDistance).First();
                Plugin.MouseLeftButtonDown(Overlay(nearest));
                RunTimers();
            }
            // The last pit shows Fallen rather than the fall states of earlier levels.
            Assert.Equal("Alive Fallen", States(page));
            Assert.Equal("The Wumpus' dying words were cryptic:\r\nEye liner concerning Ms. Turner (6)", Text(page, "VictoryText"));

            // Stepping out and back into the last pit keeps the victory.
            Room pit = page.CurrentRoom;
            // Leaving for the first neighbour and coming back into the pit must not start another
            // level.
            Click(page, pit.Tunnels[0].RoomNumber);
            RunTimers();
            Click(page, pit.RoomNumber);
            RunTimers();
            Assert.Equal("Alive Fallen", States(page));
        }

        [Fact]
        public void ResizeClipsThePageToItsNewSize()
        {
            Page page = Start();

            // The clip is a rectangle from the origin at the new size: 640 by 480 gives Rect(0, 0,
            // 640, 480).
            Plugin.Resize(page, 640, 480);

            Assert.Equal(new Rect(0, 0, 640, 480), ((RectangleGeometry)page.Clip).Rect);
        }

        [Fact]
        public void DistancesAreTheShortest()
        {
            Page page = Start();

            // Setting either room recomputes distances: room 18 is next to room 15, so both its
            // distances read 1.
            page.WumpusRoom = page.Rooms[15];
            page.PitRoom = page.Rooms[15];

            Assert.Contains(page.Rooms[18], page.Rooms[15].Tunnels);
            Assert.Equal(1, page.Rooms[18].WumpusDistance);
            Assert.Equal(1, page.Rooms[18].PitDistance);
        }

        [Fact]
        public void CopiesDuringTheDelayIgnoreHoverAndClicks()
        {
            Page page = Start();
            Click(page, 5);
            int children = LayoutRoot(page).Children.Count;
            // The copy of button 12 in the panel added by the click, which is not the chosen one.
            Tunnel copy = Buttons((StackPanel)LayoutRoot(page).Children.Last()).Single(t => t.Room == page.Rooms[12]);

            Plugin.MouseEnter(Overlay(copy));
            Plugin.MouseLeftButtonDown(Overlay(copy));

            // Copies have no Page, so hover sets no state and a click adds no further panel; the
            // one pending move still ends in room 5, with no timer left.
            Assert.Equal("NoWumpus NoPit", States(copy));
            Assert.Equal(children, LayoutRoot(page).Children.Count);
            Assert.True(Plugin.FireNextTimer(false));
            Assert.Same(page.Rooms[5], page.CurrentRoom);
            Assert.False(Plugin.FireNextTimer(false));
        }

        [Fact]
        public void ThePitWinsOverTheWumpusInTheSameRoom()
        {
            // Retried until the Wumpus, after the player's click into room 1, also moves into room
            // 1, the pit.
            Page page = Until(p =>
            {
                Click(p, 1);
                Plugin.FireNextTimer(false);
                return p.WumpusRoom == p.Rooms[1];
            });

            // With both in room 1, the result is the fall, not death.
            Assert.Equal("Alive FallingTop", States(page));
        }
    }
}
