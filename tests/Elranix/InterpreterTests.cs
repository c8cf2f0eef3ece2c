/*
 * Runs scripts through an Interpreter component on a new GameObject: each test calls Init,
 * subscribes to onError (which also receives the script's console output here) and onFinish, loads
 * text or CSV, then calls Run. Run executes at once up to the first wait, and Engine.RunUntil
 * advances frames until onFinish reports the end value. Results are read back with HeapValue,
 * which gives numbers as floats and null for names never set.
 */
using System.Collections.Generic;
using Elranix;
using UnityEngine;
using Xunit;

namespace Tests.ElranixScript
{
    /// <summary>
    /// The CSV test registers this type under the name "box"; its field starts at 1, so b.n*4+1
    /// gives 5.
    /// </summary>
    public class Box { public int n = 1; }

    public class InterpreterTests
    {
        public InterpreterTests() { Engine.Reset(); }

        /// <summary>
        /// Trace: the loop runs i from 1 to 4; odd i print, even i call add total i, which sets
        /// total to 0+2=2, then 2+4=6. The goto skips set total=-1, wait 0.3 pauses, then after=60,
        /// and end returns "finished", so the last set never runs.
        /// </summary>
        const string Script =
            "set total=0\n" +
            "set i=0\n" +
            "function add a b\n" +
            "  set total=a+b\n" +
            "endfunction\n" +
            "while i<4\n" +
            "  set i=i+1\n" +
            "  if i%2==0\n" +
            "    add total i\n" +
            "  else\n" +
            "    console \"odd \"+i\n" +
            "  endif\n" +
            "endwhile\n" +
            "goto done\n" +
            "set total=-1\n" +
            "done:\n" +
            "wait 0.3\n" +
            "set after=total*10\n" +
            "console \"total \"+total\n" +
            "end \"finished\"\n" +
            "set after=-1\n";

        [Fact]
        public void ScriptRunsItsLoopBranchesCallJumpAndWait()
        {
            var ip = new GameObject("script").AddComponent<Interpreter>();
            ip.Init();
            var printed = new List<string>();
            string finished = null;
            ip.onError += printed.Add;
            ip.onFinish += r => finished = r;
            ip.LoadText(Script);

            ip.Run();
            // Every line before the wait runs at once.
            Assert.Equal(6f, ip.HeapValue("total"));
            Assert.Equal(4f, ip.HeapValue("i"));
            Assert.Null(ip.HeapValue("after"));
            Assert.Equal(new[] { "odd 1", "odd 3" }, printed);

            // Frames advance until the wait has elapsed and end fires onFinish, for at most 5
            // seconds.
            Assert.True(Engine.RunUntil(() => finished != null, 5));
            Assert.True(Time.time >= 0.3f);
            Assert.Equal("finished", finished);
            Assert.Equal(60f, ip.HeapValue("after"));
            Assert.Equal(new[] { "odd 1", "odd 3", "total 6" }, printed);
        }

        [Fact]
        public void AForkStartedUnderANameStillInUseRunsToItsEnd()
        {
            var ip = new GameObject("script").AddComponent<Interpreter>();
            ip.Init();
            string finished = null;
            ip.onFinish += r => finished = r;
            // Both forks share the name job; done ending at 2 shows the second fork, waiting 0.5,
            // still ran before the main script's 1-second wait ended.
            ip.LoadText("set done=0\nfork job\n  wait 0.2\n  set done=1\nendfork\nfork job\n  wait 0.5\n  set done=2\nendfork\nwait 1\nend \"finished\"\n");
            ip.Run();

            Assert.True(Engine.RunUntil(() => finished != null, 5));
            Assert.Equal(2f, ip.HeapValue("done"));
        }

        [Fact]
        public void CsvScriptMakesARegisteredTypeAndReadsAndWritesItsField()
        {
            TypeFactory.AddTypes("box", typeof(Box));
            var ip = new GameObject("csv").AddComponent<Interpreter>();
            ip.Init();
            var printed = new List<string>();
            ip.onError += printed.Add;
            // Each row holds a command cell and an argument cell; the empty row ,,, prints
            // nothing, and the quoted cell with doubled quotes keeps its comma inside the string.
            // Then b.n is 1*4+1=5 and twice is (5+1)*2=12.
            ip.LoadCSV("set,b=new(box)\r\nset,b.n=b.n*4+1\r\n,,,\r\nset,\"msg=\"\"n, now \"\"+b.n\"\r\nconsole,msg\r\nset,twice=(b.n + 1) * 2\r\n");
            ip.Run();
            Assert.Equal(new[] { "n, now 5" }, printed);
            // A cell's spaces around an operator are no part of the expression.
            Assert.Equal(12f, ip.HeapValue("twice"));
        }
    }
}
