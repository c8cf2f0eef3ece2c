using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests.Player
{
    // Runs the player program as a user would: typed commands in, the dump out.
    public static class Player
    {
        // From the title to Home for a user who is past the tutorial and has had the day's login bonus.
        public const string ToHome = "wait 2\nclick TapArea\nwait 5\nclick Close\nwait 1\n";

        public static string Play(string data, string commands)
        {
            var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "UnityPlayer.dll")}\" --data \"{data}\"")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
            };
            start.Environment.Remove("UNITY_DATA_DIR");
            using var p = Process.Start(start);
            var err = p.StandardError.ReadToEndAsync();
            p.StandardInput.Write(commands);
            p.StandardInput.Close();
            var output = p.StandardOutput.ReadToEnd();
            Assert.True(p.WaitForExit(180_000), "the player did not quit");
            return output + err.Result;
        }

        // A new data folder, which each test starts with: a test that would run into the game day's change (04:00 local
        // time, as the server and Home count it) waits for it first.
        public static string NewFolder()
        {
            var change = GameDay.AddHours(28) - DateTime.Now;
            if (change < TimeSpan.FromMinutes(7)) Thread.Sleep(change + TimeSpan.FromSeconds(1));
            return Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
        }

        // A new user registers, names itself and downloads; then, past the tutorial on the server,
        // logs in once and takes the day's login bonuses.
        static string Prepare()
        {
            var data = NewFolder();
            Play(data, "wait 2\nclick TapArea\nwait 4\nclick ok\nwait 3\ntype input Aki\nclick ok\nwait 2\nclick ok\nwait 4\nclick ok\nwait 20\nquit\n");
            var state = global::GameServer.State.Load(Path.Combine(data, "server"));
            state.Users[0].Tutee = false;
            state.Users[0].TutorialProgress = (int)Y3.Tutorial.TutorialState.StageFinished;
            state.Save(Path.Combine(data, "server"));
            Play(data, "wait 2\nclick TapArea\nwait 4\nclick Next\nwait 2\nclick ok\nwait 2\nclick Next\nwait 2\nclick ok\nwait 4\nquit\n");
            return data;
        }

        // The day the game counts: it starts at 04:00.
        static DateTime GameDay => DateTime.Now.AddHours(-4).Date;

        static string prepared;
        static DateTime preparedDay;

        // A copy of a data folder whose user reaches Home with ToHome. A user prepared on an earlier game day, who has not
        // had this day's login bonus, is prepared anew.
        public static string HomeReady()
        {
            var copy = NewFolder();
            if (prepared == null || preparedDay != GameDay)
            {
                preparedDay = GameDay;
                prepared = Prepare();
            }
            Copy(prepared, copy);
            return copy;
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (var d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }
    }
}
