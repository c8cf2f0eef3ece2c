/*
 * Drives the game's player through the friend screens with a script of clicks, typed input, waits
 * and dumps, then checks the dumped UI text and the saved server state. Player.HomeReady prepares
 * a data folder, Player.Play runs the script from home and returns the output log, and the finally
 * block deletes the folder. Part cuts the log into the dump taken between two clicks.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Player
{
    // Friends, opened from the menu as a user reaches them.
    public class FriendTests
    {
        /// <summary>
        /// Takes the text after the last "clicked after" up to the next "clicked until"; with
        /// "Friends" this picks the second opening of that screen, since the script clicks Friends
        /// twice.
        /// </summary>
        static string Part(string output, string after, string until) => output.Split("clicked " + after).Last().Split("clicked " + until)[0];

        [Fact]
        public void FriendsAreFoundAskedAcceptedRejectedAndRemoved()
        {
            var data = Player.HomeReady();
            try
            {
                // Nanami, found by code, takes the request at once; Kaito's and Hiro's requests wait.
                var output = Player.Play(data, Player.ToHome + "click Menu\nwait 3\nclick Friends\nwait 3\nclick SearchTab\nwait 2\n"
                    + "type inputField 900000002\nclick submitButton\nwait 2\ndump\nclick requestButton\nwait 1\nclick greenButton\nwait 2\n"
                    + "click Menu\nwait 3\nclick Friends\nwait 3\ndump\nclick RequestTab\nwait 2\ndump\nclick approvalButton#1\nwait 2\nclick grayButton\nwait 1\n"
                    + "click rejectButton#1\nwait 1\nclick redButton\nwait 2\ndump\nclick FriendListTab\nwait 2\ndump\n"
                    + "click hitArea#1\nwait 2\ndump\nclick deleteFriend\nwait 1\nclick redButton\nwait 2\ndump\n"
                    + "click SearchTab\nwait 2\ntype inputField 123456789\nclick submitButton\nwait 2\ndump\nquit\n");
                // The cells' buttons have their labels, and no cell throws.
                Assert.Matches("requestButton \\[button\\]\\s+label \"Send request\"", output.Split("clicked submitButton")[1]);
                // A line starting with "Exception in" means a cell threw during the run.
                Assert.DoesNotContain(output.Split('\n'), l => l.StartsWith("Exception in"));
                var friends = Part(output, "Friends", "RequestTab");
                Assert.Contains("nickname \"Nanami\"", friends);
                var requests = Part(output, "RequestTab", "approvalButton#1");
                Assert.Contains("nickname \"Kaito\"", requests);
                Assert.Contains("nickname \"Hiro\"", requests);
                // The approve label is only checked to begin with a word character.
                Assert.Matches("approvalButton \\[button\\]\\s+label \"\\w+", requests);
                Assert.Matches("rejectButton \\[button\\]\\s+label \"Reject\"", requests);
                // By this dump one request has been approved and the other rejected, so the list
                // is empty.
                Assert.Contains("cautionLabel \"There are no friend requests.\"", Part(output, "rejectButton#1", "FriendListTab"));
                // The friend list now holds the user found by code and the approved requester.
                var both = Part(output, "FriendListTab", "hitArea#1");
                Assert.Contains("nickname \"Nanami\"", both);
                Assert.Contains("nickname \"Kaito\"", both);
                // Nanami's profile shows her ID.
                Assert.Matches("userId \"[^\"]*900000002\"", Part(output, "hitArea#1", "deleteFriend"));
                var left = Part(output, "deleteFriend", "SearchTab");
                Assert.DoesNotContain("nickname \"Nanami\"", left);
                Assert.Contains("nickname \"Kaito\"", left);
                // The last search, for 123456789, finds no player.
                Assert.Contains("label \"No player has this ID.\"", output.Split("clicked submitButton").Last());
                // Read from the server's saved files after the run: one friend remains once the
                // other is deleted, and no request is left pending.
                var user = global::GameServer.State.Load(Path.Combine(data, "server")).Users[0];
                Assert.Equal(new[] { "900000001" }, user.Friends);
                Assert.DoesNotContain(user.FellowRequests, r => r.Status == (int)DRAVILOR.Friend.FellowRequestStatus.REQUESTED);
            }
            finally { Directory.Delete(data, true); }
        }
    }
}
