using System;

namespace CalvoMex.DRM
{
    /// <summary>
    /// Product identifiers used for licensing, each with its own feature enum below.
    /// </summary>
    public enum Product
    {
        Audit,
        EzSlam,
        PL5,
        // The name the line program (PLS) uses for this product.
        PLS = PL5,
        EZ3D,
        EZMotion,
        EZMatix,
        EZTools,
        EZAnything,
        EZSealScan,
        MyPod,
        IOManager
    }


    /// <summary>
    /// License states, from Off through Red and Yellow to Green.
    /// </summary>
    public enum LicenseStatus
    {
        Off,
        Red,
        Yellow,
        Green
    }


    /// <summary>
    /// How a license is granted: by use count, by time, or permanently.
    /// </summary>
    public enum LicenseType
    {
        Default,
        Use,
        Time,
        Permanent
    }

    public enum SlamFeature
    {
        Base,
        Processing,
        Acquisition,
        Comparison,
        Tuneup
    }

    public enum DongleType
    {
        Hardware,
        Software
    }


    // EZ3D Features
    public enum EZ3DFeature
    {
        Base,
        Acquisition
    }

    // EZMotion Software Add-on
    public enum MotionFeature
    {
        Base,
        OneLocation,
        /// <summary>
        /// The value of each member equals the number of locations it grants, since Base is 0.
        /// </summary>
        TwoLocations,
        ThreeLocations,
        FourLocations,
        FiveLocations
    }

    // EZMatix Software
    public enum MatixFeature
    {
        Base
    }

    // EZTools Software
    public enum EZToolFeature
    {
        Base
    }

    // PL5 Features
    public enum Pl5Feature
    {
        Base,
        Vin,
        // The modes and features the line program (PLS) uses. The licensed state it sets
        // (Enabled) is the base feature of the licence, which its readers check as Base and On.
        Disabled,
        Pro,
        POUpload,
        PerformWeld,
        Enabled = Base,
        On = Base
    }

    public enum AuditFeature
    {
        Base,
        Database,
        Multidevice,
        Download
    }

    public enum MyPodFeature
    {
        Base,
        Factory
    }

    public enum IOManagerFeature
    {
        Base,
        FiveChannels,
        TwentyChannels,
        Unlimited
    }

    public enum EZAnythingFeature
    {
        Communication
    }

    public enum EZSealScanFeature
    {
        Base
    }
}
