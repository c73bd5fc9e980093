//==================================================
public enum SqliteCmd
{
    /// <summary>
    /// Values start at 0 and follow declaration order, so inserting a member renumbers every later
    /// one.
    /// </summary>
    Select,
    InsertInto,
    Update,
    Delete,
    Where,  
    From,
    OrderBy,
    Asc,
    Desc,
    Attach,
    Database,
    As
}
//==================================================
public enum SqliteOp
{
    /// <summary>
    /// Here Equal is 0 and Great_Equal is 5.
    /// </summary>
    Equal,
    Not_Equal,
    Less_Than,
    Great_than,
    Less_Equal,
    Great_Equal,
}
