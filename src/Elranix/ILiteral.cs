/*
 * Literal contract: resolve to a Token, or apply property, index and assignment operations given a
 * Token.
 */
using System;

namespace Elranix {
    /// <summary>
    /// リテラル.
    /// </summary>
    public interface ILiteral
    {
        Token Solve();
        Token Property( Token token );
        Token Index( Token token );
        Token Assignment( Token token );
    }

    
}
