/*
 * Declares a second COM-imported parameter interface with the same forwarding model: every
 * property access goes straight to the underlying COM object, and no managed logic runs in
 * between. Beside the Y and Z buckling diagrams and length coefficients, it adds buckling curve
 * objects for each axis. It also adds a lateral buckling coefficient with a user-defined double
 * counterpart, a second area ratio and an int pipe setting. Its diagram-typed properties return
 * interfaces with the _2000 suffix, and several names shared with the interface above carry
 * different DispIds here. Code written against one interface therefore cannot be switched to the
 * other by changing only the type name.
 */
namespace RobotOM
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The attribute order differs from the interface above, but that has no effect. What matters
    /// is that this Guid differs, so a COM object is cast to this interface and to the other one
    /// independently.
    /// </summary>
    [TypeLibType(0x1040), Guid("CA278783-0862-4A53-8EF5-A3AB1F906EFE"), ComImport]
    public interface IRDimMembParamsBS59_2000
    {
        /// <summary>
        /// DispIds again start at 0x60020000 and step by two. From BuckCurveY onward, every later
        /// property sits at a higher id than its same-named member in the other interface;
        /// LatBuckType, for example, is 0x6002000c here against 0x60020008 there.
        /// </summary>
        [DispId(0x60020000)]
        IRDimBuckDiagramBS59_2000 BucklingDiagramY { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020000)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020000)] set; }
        [DispId(0x60020002)]
        IRDimBuckDiagramBS59_2000 BucklingDiagramZ { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020002)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020002)] set; }
        [DispId(0x60020004)]
        double BuckLengthCoeffY { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020004)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020004)] set; }
        [DispId(0x60020006)]
        double BuckLengthCoeffZ { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020006)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020006)] set; }
        /// <summary>
        /// The buckling curve is held per axis as an object, not a number, so reading it yields
        /// another COM interface whose members must be used through that object.
        /// </summary>
        [DispId(0x60020008)]
        IRDimBuckCurveBS59_2000 BuckCurveY { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020008)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020008)] set; }
        [DispId(0x6002000a)]
        IRDimBuckCurveBS59_2000 BuckCurveZ { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x6002000a)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x6002000a)] set; }
        [DispId(0x6002000c)]
        IRDimLaterBuckTypeBS59_2000 LatBuckType { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x6002000c)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x6002000c)] set; }
        [DispId(0x6002000e)]
        IRDimLatBuckLengthCoefDiagramBS59_2000 LatBuckLengthCoef_LowFlan { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x6002000e)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x6002000e)] set; }
        [DispId(0x60020010)]
        IRDimLatBuckLengthCoefDiagramBS59_2000 LatBuckLengthCoef_UppFlan { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020010)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020010)] set; }
        [DispId(0x60020012)]
        double UserDefLatBuckLengthCoef_LowFlan { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020012)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020012)] set; }
        [DispId(0x60020014)]
        double UserDefLatBuckLengthCoef_UppFlan { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020014)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020014)] set; }
        /// <summary>
        /// This coefficient and the two equivalent moment factors all use the same diagram
        /// interface type. One object shape therefore serves all three, each with its own UserDef
        /// double.
        /// </summary>
        [DispId(0x60020016)]
        IRDimCoefOfMomentDistrDiagramBS59_2000 LatBuckMltCoef { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020016)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020016)] set; }
        [DispId(0x60020018)]
        double UserDefLatBuckMltCoef { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020018)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020018)] set; }
        [DispId(0x6002001a)]
        IRDimCoefOfMomentDistrDiagramBS59_2000 EqMomentFactor_my { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x6002001a)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x6002001a)] set; }
        [DispId(0x6002001c)]
        IRDimCoefOfMomentDistrDiagramBS59_2000 EqMomentFactor_mz { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x6002001c)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x6002001c)] set; }
        [DispId(0x6002001e)]
        double UserDefEqMomentFactor_my { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x6002001e)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x6002001e)] set; }
        [DispId(0x60020020)]
        double UserDefEqMomentFactor_mz { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020020)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020020)] set; }
        [DispId(0x60020022)]
        double Ae_per_Ag_ratio { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020022)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020022)] set; }
        /// <summary>
        /// This is a second ratio stored as a double next to Ae_per_Ag_ratio. The interface does
        /// not check its range; any checking belongs to the COM side.
        /// </summary>
        [DispId(0x60020024)]
        double Avnet_per_Av_ratio { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020024)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020024)] set; }
        /// <summary>
        /// An int exchanged as a 32-bit integer, placed in the final DispId slot. New members
        /// cannot be added in front of it without moving its vtable position.
        /// </summary>
        [DispId(0x60020026)]
        int HotFinishedPipes { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x60020026)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [DispId(0x60020026)] set; }
    }
}
