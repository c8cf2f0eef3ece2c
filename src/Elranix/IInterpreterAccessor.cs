/*
 * Exposes an Interpreter's internals, such as its source, root heap and the function and label
 * tables that map names to integers, together with control calls for solving, triggering,
 * erroring, finishing, mode changes and adding or removing processes.
 */
using System.Collections.Generic;

namespace Elranix
{
    /// <summary>
    /// Interpreterを操作するefun関数からのみアクセスされるプロパティ.
    /// </summary>
    public interface IInterpreterAccessor
    {
        Interpreter interpreter { get; }
        SequenceSource source { get; }
        Dictionary<string, int> functionPtrDict { get; }
        Dictionary<string, int> labelPtrDict { get; }
        Heap rootHeap { get; }
        void Solve( Process process );
        void Error( string message );
        void Trigger( Process process, ArgsStack args );
        void Finish( string message );
        void SetMode( Interpreter.MODE mode );
        void AddProcess( Process proc );
        void RemoveProcess( string procces_name );
    }

}
