// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Runtime): ErrorStatus.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Runtime
{
    public enum ErrorStatus
    {
        OK = 0, NoActiveTransactions, NullObjectId, InvalidInput, InvalidExtents, NullExtents, DegenerateGeometry,
        AlreadyInDb, NotInDatabase, WasErased, WasOpenForRead, NotOpenForWrite, KeyNotFound, DuplicateKey, DuplicateRecordName,
        InvalidKey, InvalidIndex, WrongObjectType, NotApplicable, InvalidDxfCode, NotImplementedYet, OutOfRange,
        NoDatabase, UnknownHandle, RegappIdNotFound, CannotScaleNonUniformly
    }
}
