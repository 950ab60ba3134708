// Stand-in for the structural-analysis host's object model: the enumerations that the parts name.
namespace RobotOM
{
    // Part 003's interfaces name these; nothing reads a value.
    public enum IRDimBuckCurveBS59_2000 { }
    public enum IRDimBuckDiagramBS59 { }
    public enum IRDimBuckDiagramBS59_2000 { }
    public enum IRDimCoefOfMomentDistrDiagramBS59_2000 { }
    public enum IRDimEqUniformMomentDiagramBS59 { }
    public enum IRDimLatBuckLengthCoefDiagramBS59 { }
    public enum IRDimLatBuckLengthCoefDiagramBS59_2000 { }
    public enum IRDimLaterBuckTypeBS59 { }
    public enum IRDimLaterBuckTypeBS59_2000 { }
    public enum IRDimSlendCorrectionDiagramBS59 { }

    public enum IRobotProjectType
    {
        I_PT_FRAME,
        I_PT_SPACE_FRAME,
        I_PT_SPACE_TRUSS,
        /// <summary>Host side: a project type the sync engine does not accept.</summary>
        I_PT_SHELL
    }

    /// <summary>
    /// Label types by number, as the sync engine casts them. The attribute label read back for a
    /// node, a bar or an object is its support, section or panel label.
    /// </summary>
    public enum IRobotLabelType
    {
        I_LT_SUPPORT = 0,
        I_LT_BAR_SECTION = 3,
        I_LT_OBJECT_ATTRIBUTES = 12,
        I_LT_NODE_ATTRIBS = I_LT_SUPPORT,
        I_LT_BAR_ATTRIBS = I_LT_BAR_SECTION
    }

    public enum IRobotObjectType
    {
        I_OT_NODE,
        I_OT_BAR,
        I_OT_CASE,
        I_OT_OBJECT
    }

    public enum IRobotCaseNature
    {
        I_CN_PERM,
        I_CN_EXPLOATATION,
        I_CN_WIND,
        I_CN_SNOW
    }

    public enum IRobotCaseAnalizeType
    {
        I_CAT_STATIC_LINEAR
    }

    public enum IRobotLoadRecordType
    {
        I_LRT_NODE_FORCE,
        I_LRT_DEAD,
        I_LRT_UNIFORM,
        I_LRT_BAR_UNIFORM
    }

    public enum IRobotComponentType
    {
        I_CT_RESULT_QUERY_PARAMS
    }

    public enum IRobotResultParamType
    {
        I_RPT_BAR,
        I_RPT_NODE,
        I_RPT_CASE,
        I_RPT_POSITION,
        I_RPT_SUPPORT_RESULTS_POSITION
    }

    public enum IRobotResultQueryReturnType
    {
        I_RQRT_PENDING,
        I_RQRT_COMPLETE
    }

    public enum IRobotResultStatusType
    {
        I_RST_NOT_AVAILABLE,
        I_RST_AVAILABLE
    }

    public enum IRobotCalcMessageSource { }

    public enum IRobotCalcMessageSeverityLevel
    {
        I_CMSL_ERROR,
        I_CMSL_WARNING,
        I_CMSL_NOTE
    }

    public enum IRobotExtremeValueType
    {
        I_EVT_NODE_FX = 1,
        I_EVT_NODE_FY,
        I_EVT_NODE_FZ,
        I_EVT_NODE_MX,
        I_EVT_NODE_MY,
        I_EVT_NODE_MZ,
        I_EVT_NODE_UX,
        I_EVT_NODE_UY,
        I_EVT_NODE_UZ,
        I_EVT_NODE_RX,
        I_EVT_NODE_RY,
        I_EVT_NODE_RZ,
        I_EVT_BAR_FX,
        I_EVT_BAR_FY,
        I_EVT_BAR_FZ,
        I_EVT_BAR_MX,
        I_EVT_BAR_MY,
        I_EVT_BAR_MZ,
        I_EVT_BAR_UX,
        I_EVT_BAR_UY,
        I_EVT_BAR_UZ,
        I_EVT_BAR_RX,
        I_EVT_BAR_RY,
        I_EVT_BAR_RZ,
        I_EVT_BAR_SIGMA_XX,
        I_EVT_BAR_SMAX,
        I_EVT_BAR_SMAX_TAUY,
        I_EVT_BAR_SMAX_TAUZ,
        I_EVT_BAR_SMIN,
        I_EVT_BAR_SMIN_TAUY,
        I_EVT_BAR_SMIN_TAUZ,
        I_EVT_BAR_TAUXZY,
        I_EVT_BAR_TAUY,
        I_EVT_BAR_TAUZ
    }

    public enum IRobotFeResultType
    {
        I_FERT_STRESS_XX,
        I_FERT_STRESS_YY,
        I_FERT_STRESS_XY,
        I_FERT_MEMBRANE_FORCES_XX,
        I_FERT_MEMBRANE_FORCES_YY,
        I_FERT_MEMBRANE_FORCES_XY,
        I_FERT_MOMENTS_XX,
        I_FERT_MOMENTS_YY,
        I_FERT_MOMENTS_XY,
        I_FERT_SHEAR_STRESS_XX,
        I_FERT_SHEAR_STRESS_YY,
        I_FERT_SHEAR_FORCES_XX,
        I_FERT_SHEAR_FORCES_YY,
        I_FERT_DISP_X,
        I_FERT_DISP_Y,
        I_FERT_DISP_Z,
        I_FERT_ROTA_X,
        I_FERT_ROTA_Y,
        I_FERT_ROTA_Z,
        I_FERT_SOIL_REACTION_Z
    }
}
