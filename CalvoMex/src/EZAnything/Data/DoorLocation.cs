namespace CalvoMex.EZAnything.Data
{
    /// <summary>
    /// A place on the vehicle. Each door has a bit of its own, so a byte of door flags (as a
    /// device reports its active doors) casts straight to a DoorLocation and HasFlag tells the
    /// doors apart. A door's other names (LF, LeftFront, LhFr, Frontleft, ...) are the same
    /// value: callers store a location under one name and compare it under another. Left, Right,
    /// Front and Rear are four further flags; together they stand for any door. The enum has no
    /// [Flags] attribute: with the many names of "no place" (0), flag formatting would write
    /// them all into every name.
    /// </summary>
    public enum DoorLocation
    {
        None = 0,
        NONE = None,
        NoLocation = None,
        NIL = None,
        Unknown = None,
        Invalid = None,
        NEED_LOCATION = None,

        LHFR = 0x01,
        LeftFront = LHFR,
        LF = LHFR,
        LhFr = LHFR,
        Frontleft = LHFR,
        FrontDriver = LHFR,
        LEFT_FRONT_ROOF = LHFR,
        DoorOne = LHFR,

        RHFR = 0x02,
        RightFront = RHFR,
        RF = RHFR,
        RhFr = RHFR,
        Frontright = RHFR,
        FrontPassenger = RHFR,
        RIGHT_FRONT_ROOF = RHFR,

        LHRR = 0x04,
        LeftRear = LHRR,
        RearLeft = LHRR,
        LR = LHRR,
        LhRr = LHRR,
        Rearleft = LHRR,
        RearDriver = LHRR,
        LEFT_REAR_ROOF = LHRR,

        RHRR = 0x08,
        RightRear = RHRR,
        RearRight = RHRR,
        RR = RHRR,
        RhRr = RHRR,
        Rearright = RHRR,
        RearPassenger = RHRR,
        RIGHT_REAR_ROOF = RHRR,

        Hood = 0x10,
        HOOD = Hood,
        Hd = Hood,

        Trunk = 0x20,
        TRUNK = Trunk,
        Tk = Trunk,
        BACK = Trunk,
        Back = Trunk,
        R = Trunk,
        TrunkWindow = Trunk,

        Left = 0x40,
        Right = 0x80,
        Front = 0x100,
        Rear = 0x200,

        MiddleDriver = 0x400,
        MiddlePassenger = 0x800,
        LeftDoorSill = 0x1000,
        RightDoorSill = 0x2000,
        R1 = 0x4000,
    }
}
