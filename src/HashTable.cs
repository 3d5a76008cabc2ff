// Represents a hash table entry used to store the result of a scored position (hashed board)
struct HashTable
{
    /// <summary>
    /// Checksum identifies the position, distinguishing positions sharing the same table slot.
    /// </summary>
    public long CheckSum;
    public bool WhiteComputer;
    /// <summary>
    /// Lower and Upper bound the score; an exact score has them equal.
    /// </summary>
    public short Lower;
    public short Upper;
    public short BestMove;
    public sbyte Level;
    public sbyte Generation;
}
