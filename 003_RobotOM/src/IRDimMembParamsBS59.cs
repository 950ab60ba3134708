/*
 * Declares a COM-imported interface through which managed code reads and writes one member's
 * design parameters held by a COM object. These cover buckling diagrams and length coefficients
 * for the Y and Z axes, lateral buckling settings for the lower and upper flanges, slenderness and
 * equivalent moment factors, and two further numeric settings. No managed code runs behind it:
 * each property get or set is forwarded by the runtime to the COM object the reference was cast
 * from. Object-typed properties hand back further interfaces from the same namespace, which are
 * read and written the same way. The interface itself imposes no order on these calls.
 */
namespace RobotOM
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Guid must match the interface identifier known to the COM library, because casting a COM
    /// object to this type asks that object for exactly this identifier. ComImport tells the
    /// runtime that the type is defined in COM and not implemented in managed code.
    /// </summary>
    [Guid("67C95BD2-1E0D-4E0E-BA06-D45250C932CA"), TypeLibType(0x1040), ComImport]
    public interface IRDimMembParamsBS59
    {
        /// <summary>
        /// Each getter and setter carries the same DispId as its property, and the ids rise by two
        /// per property. A ComImport interface with no InterfaceType attribute is treated as dual,
        /// so callers reach members by these ids and also by vtable slot. Declaration order fixes
        /// the slot, so members must not be reordered, inserted or renumbered.
        /// </summary>
        [DispId(0x60020000)]
        IRDimBuckDiagramBS59 BucklingDiagramY { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020000)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020000)] set; }
        [DispId(0x60020002)]
        IRDimBuckDiagramBS59 BucklingDiagramZ { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020002)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020002)] set; }
        [DispId(0x60020004)]
        double BuckLengthCoeffY { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020004)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020004)] set; }
        [DispId(0x60020006)]
        double BuckLengthCoeffZ { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020006)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020006)] set; }
        [DispId(0x60020008)]
        IRDimLaterBuckTypeBS59 LatBuckType { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020008)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020008)] set; }
        /// <summary>
        /// The lower- and upper-flange coefficients appear twice: as this pair of diagram objects
        /// and as a matching pair of doubles below with the UserDef prefix.
        /// </summary>
        [DispId(0x6002000a)]
        IRDimLatBuckLengthCoefDiagramBS59 LatBuckLengthCoef_LowFlan { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x6002000a)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x6002000a)] set; }
        [DispId(0x6002000c)]
        IRDimLatBuckLengthCoefDiagramBS59 LatBuckLengthCoef_UppFlan { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x6002000c)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x6002000c)] set; }
        [DispId(0x6002000e)]
        double UserDefLatBuckLengthCoef_LowFlan { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x6002000e)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x6002000e)] set; }
        [DispId(0x60020010)]
        double UserDefLatBuckLengthCoef_UppFlan { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020010)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020010)] set; }
        /// <summary>
        /// The slenderness correction factor n and the equivalent moment factors for y and z follow
        /// the same pattern. Each has an object-typed diagram property here and a UserDef double
        /// counterpart further down.
        /// </summary>
        [DispId(0x60020012)]
        IRDimSlendCorrectionDiagramBS59 SlendCorrectionFactor_n { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020012)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020012)] set; }
        [DispId(0x60020014)]
        IRDimEqUniformMomentDiagramBS59 EqMomentFactor_my { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020014)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020014)] set; }
        [DispId(0x60020016)]
        IRDimEqUniformMomentDiagramBS59 EqMomentFactor_mz { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020016)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020016)] set; }
        [DispId(0x60020018)]
        double UserDefSlendCorrectionFactor_n { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020018)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020018)] set; }
        [DispId(0x6002001a)]
        double UserDefEqMomentFactor_my { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x6002001a)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x6002001a)] set; }
        [DispId(0x6002001c)]
        double UserDefEqMomentFactor_mz { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x6002001c)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x6002001c)] set; }
        [DispId(0x6002001e)]
        double Ae_per_Ag_ratio { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x6002001e)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x6002001e)] set; }
        /// <summary>
        /// This is typed as int rather than bool, so the value crosses the COM boundary as a 32-bit
        /// integer, and the interface places no range on it.
        /// </summary>
        [DispId(0x60020020)]
        int UnidirectionalBendigPipes { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020020)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020020)] set; }
    }
}
