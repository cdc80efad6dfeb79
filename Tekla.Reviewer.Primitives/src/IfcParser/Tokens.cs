/*
 * Defines parser token codes, with EOF zero, and a block-reading delegate.
 */
namespace Tekla.Reviewer.Primitives.IfcParser
{
    internal enum Tokens:int
    {
        EOF = 0,          
        maxParseToken     = int.MaxValue	// big number
    }

    internal delegate int BlockReader(char[] block, int index, int number);
}
