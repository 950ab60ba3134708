using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using DynamoSimInterfaces.Utils;
using DynamoSimRSASync.Utils;
using RobotOM;

namespace DynamoSimRSASync
{
    /// <summary>
    /// This is the core of Robot's ISyncEngine.
    /// </summary>
    internal class SyncRSACore : DynamoSimInterfaces.ISyncEngine, IDisposable
    {
        private bool canSync = false;
        public IObjectUtils ObjectUtils { get; set; }
        public IAnalyticalAttributesUtils AnalyticalAttributesUtils { get; set; }
        public ILoadsUtils LoadsUtils { get; set; }
        public IResultUtils ResultUtils { get; set; }

        public bool CanSync
        {
            get => canSync; set
            {
                if (IsRSARunning())
                    canSync = value;
                else
                    canSync = false;
                ObjectUtils.CanSync = canSync;
                AnalyticalAttributesUtils.CanSync = canSync;
                LoadsUtils.CanSync = canSync;
                ResultUtils.CanSync = canSync;
            }
        }

        List<string> ErrorMsgs = new List<string>();
        List<string> WarningMsgs = new List<string>();
        List<string> NotesMsgs = new List<string>();

        /// <summary>
        /// RSA Window machine.
        /// </summary>
        internal RobotApplication RSAApplication;
        /// <summary>
        /// RSA Project.
        /// </summary>
        internal RobotProject RSAProject;
        /// <summary>
        /// RSA structure of the project.
        /// </summary>
        internal RobotStructure RSAStructure;
        /// <summary>
        /// Structure's nodes.
        /// </summary>
        internal RobotNodeServer RSANodes;
        /// <summary>
        /// Structure's Bars.
        /// </summary>
        internal RobotBarServer RSABars;
        /// <summary>
        /// Structure's Labels.
        /// </summary>
        internal RobotLabelServer RSALabels;
        /// <summary>
        /// Dynamo objects (Cables, AnalyticalLines, AnalyticalSurfaces).
        /// </summary>
        internal RobotObjObjectServer RSAObjects;
        /// <summary>
        /// Project's Cases.
        /// </summary>
        internal RobotCaseServer RSACases;

        #region Results
        /// <summary>
        /// Project's Results.
        /// </summary>
        internal RobotResultServer RSAResults;
        /// <summary>
        /// Extreme results of the project.
        /// </summary>
        internal RobotExtremeResultServer RSAExtremeResults;
        /// <summary>
        /// FiniteElem results of the project.
        /// </summary>
        internal IRobotFeResultServer RSAFeResults;
        /// <summary>
        /// Bar results of the project.
        /// </summary>
        internal RobotBarResultServer RSABarResults;
        /// <summary>
        /// Bar's forces results of the project.
        /// </summary>
        internal RobotBarForceServer RSABarForces;
        /// <summary>
        /// Bar's stress results of the project.
        /// </summary>
        internal IRobotBarStressServer RSABarStresses;
        /// <summary>
        /// Bar's deflection results of the project.
        /// </summary>
        internal IRobotBarDeflectionServer RSABarDeflections;
        /// <summary>
        /// Bar's displacement results of the project.
        /// </summary>
        internal IRobotBarDisplacementServer RSABarDisplacements;
        /// <summary>
        /// Node results of the project.
        /// </summary>
        internal RobotNodeResultServer RSANodeResults;
        /// <summary>
        /// Node's displacement results.
        /// </summary>
        internal IRobotNodeDisplacementServer RSANodeDisplacements;
        /// <summary>
        /// Node's reaction results.
        /// </summary>
        internal IRobotReactionServer RSANodeReactions;
        #endregion

        bool connected;

        /// <summary>
        /// Ctor.
        /// </summary>
        public SyncRSACore()
        {
            // The interop assembly is loaded only when a "robot" process exists; otherwise the
            // constructor goes straight to the connection check below, which then fails and
            // throws.
            if (IsRSARunning())
            {
                var assemblyPath = Assembly.GetExecutingAssembly().Location;
                var assemblyFolder = Path.GetDirectoryName(assemblyPath);

                // The interop library is looked for in an "RSA" subfolder next to this assembly;
                // if it is not there, nothing is loaded here.
                var interopPath = Path.Combine(assemblyFolder + "\\RSA", "Interop.RobotOM.dll");
                if (File.Exists(interopPath))
                {
                    Assembly.LoadFrom(interopPath);
                }

            }

            // SyncMachineRunning runs the whole initialisation on first use, so a constructed
            // instance either has its servers and helpers in place or the constructor has thrown.
            if (!SyncMachineRunning())
            {
                throw new Exception(Properties.Resources.Error0000);
            }
        }

        /// <summary>
        /// Initialize the main core of RSA to let the user to work with it by Dynamo's sandbox
        /// </summary>
        /// <returns>return <see langword="true"/> if the initialization was done, okay and no error occur</returns>
        /// <exception cref="Exception">An exception contains an info of the error occur</exception>
        private bool InitRSACore()
        {
            if (!InitRSAApplication())
            {
                throw new Exception(Properties.Resources.Error0000);
            }

            if (!InitRSAServers())
            {
                throw new Exception(Properties.Resources.Error0001);
            }

            if (!ConnectToServer())
            {
                throw new Exception(Properties.Resources.Error0002);
            }

            return true;
        }

        /// <summary>
        /// Initialize the RSA Application. pop up rsa software window up.
        /// </summary>
        /// <returns>return <see langword="true"/> if the Application initialized successfully and show up, return <see langword="false"/> otherwise</returns>
        private bool InitRSAApplication()
        {
            RSAApplication = new RobotApplication();

            // Application versions below 16 are refused, which makes InitRSACore throw the same
            // error as a missing application.
            if (RSAApplication.Version < 16)
            {
                return false;
            }

            if (RSAApplication.Project == null)
                return false;

            // An inactive project is replaced by a new space frame project, so connecting to an
            // idle application never fails on project type.
            if (RSAApplication.Project.IsActive == 0) //if Project is not active 
            {
                RSAApplication.Project.New(IRobotProjectType.I_PT_SPACE_FRAME); //Open new Space Frame project
            }

            RSAProject = RSAApplication.Project;

            // Only space frame, space truss and plane frame projects are accepted; any other open
            // project type stops the connection with an exception instead of a false return.
            if (RSAProject.Type != IRobotProjectType.I_PT_SPACE_FRAME &&
                RSAProject.Type != IRobotProjectType.I_PT_SPACE_TRUSS &&
                RSAProject.Type != IRobotProjectType.I_PT_FRAME)
            {
                throw new Exception(Properties.Resources.InvalidProjectType);
            }
            // Interactive and Visible are set to 1 so the application window is shown to the user
            // once the connection is made.
            RSAApplication.Interactive = 1;
            RSAApplication.Visible = 1;
            return true;
        }

        /// <summary>
        /// Initialize RSA's Server after making structural objects for rsa, then assign these objects rso rsa.
        /// </summary>
        /// <returns>return <see langword="true"/> if the Servers initialized successfully and no errors occur, <see langword="false"/> otherwise</returns>
        private bool InitRSAServers()
        {
            // Every server is read in one block, so a failure part way through leaves the earlier
            // fields set and the later ones unchanged, and the caller only sees false.
            try
            {
                RSAStructure = RSAProject.Structure;
                RSANodes = RSAStructure.Nodes;
                RSABars = RSAStructure.Bars;
                RSALabels = RSAStructure.Labels;
                RSAObjects = RSAStructure.Objects;
                RSACases = RSAStructure.Cases;
                RSAResults = RSAStructure.Results;
                RSAExtremeResults = RSAStructure.Results.Extremes;
                RSAFeResults = RSAStructure.Results.FiniteElems;
                RSABarResults = RSAResults.Bars;
                RSABarForces = RSABarResults.Forces;
                RSABarStresses = RSABarResults.Stresses;
                RSABarDeflections = RSABarResults.Deflections;
                RSABarDisplacements = RSABarResults.Displacements;
                RSANodeResults = RSAResults.Nodes;
                RSANodeDisplacements = RSANodeResults.Displacements;
                RSANodeReactions = RSANodeResults.Reactions;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Initialize the core RSA Servers and the utils instances.
        /// </summary>
        /// <returns><see langword="true"/> if the Servers initialized successfully and no errors occur, <see langword="false"/> otherwise</returns>
        private bool ConnectToServer()
        {
            try
            {
                // One helper instance is shared by all four utils, so they all work against the
                // same structure.
                var helper = new SyncHelpers(RSAStructure);
                ObjectUtils = new DynamoSimRSASync.Utils.ObjectUtils(RSAStructure, RSANodes, RSABars, RSAObjects, helper);
                AnalyticalAttributesUtils = new Utils.AnalyticalAttributesUtils(RSAStructure, RSANodes, RSABars, RSAObjects, RSALabels, helper);
                LoadsUtils = new Utils.LoadsUtils(RSACases, helper);
                // ResultUtils is the only util that receives the application and project as well
                // as the servers.
                ResultUtils = new Utils.ResultUtils(RSAApplication, RSAProject, RSAStructure, RSANodes, RSABars, RSACases, RSAResults, RSAFeResults, RSAExtremeResults, RSABarResults, RSABarForces, RSABarStresses, RSABarDeflections, RSABarDisplacements, RSANodeResults, RSANodeDisplacements, RSANodeReactions, helper);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Check if there is an RSA instance running in the background
        /// </summary>
        /// <returns><see langword="true"/> if there is an active instance of RSA running, <see langword="false"/> otherwise.</returns>
        internal static bool IsRSARunning()
        {
            // Detection goes only by process name; any process called "robot" counts as a running
            // application.
            var proc = Process.GetProcessesByName("robot");
            return proc.Length > 0;
        }

        /// <summary>
        /// Check if the Sync Machine is Running (Already Open and Works)
        /// </summary>
        /// <returns><see langword="true"/> if it's running <see langword="false"/> otherwise.</returns>
        public bool SyncMachineRunning()
        {
            try
            {
                // A null application means either the first call or a reset after an earlier
                // failure; both cases go through the full initialisation.
                if (RSAApplication == null)
                {
                    if (!InitRSACore())
                    {
                        connected = false;

                        return false;
                    }

                }

                // A closed application after a successful connection is reported through the catch
                // below, which clears the application and tries to connect again.
                if (!IsRSARunning())
                {
                    throw new Exception("RSA is not running");
                }

                // Interactive is set to 0 while syncing; RefereshView sets it back to 1, so the
                // two calls are expected to come in pairs.
                if (RSAApplication.Interactive != 0)
                {
                    RSAApplication.Interactive = 0;
                }

                connected = true; //The MachinRunning

                return true;
            }
            catch (Exception)
            {
                RSAApplication = null;

                // The retry is not guarded, so a second failure escapes to the caller as an
                // exception instead of a false return. A reconnection holds the host as above.
                connected = InitRSACore();
                RSAApplication.Interactive = 0;
                return connected;
            }
        }

        /// <summary>
        /// Objects are sent first, then loads, then labels; each step runs even when an earlier one
        /// fails, and all messages are joined into one exception at the end.
        /// </summary>
        public bool SyncAll()
        {

            var syncError = "";

            
            try
            {
                ((Utils.ObjectUtils)ObjectUtils).SyncObjects();
            }
            catch (Exception ex)
            {
                syncError += ex.Message + Environment.NewLine;
            }

            try
            {  
                ((Utils.LoadsUtils)LoadsUtils).SyncLoads();
            }
            catch (Exception ex)
            {
                syncError += ex.Message + Environment.NewLine;
            }

            try
            {
                ((Utils.AnalyticalAttributesUtils)AnalyticalAttributesUtils).SyncLabels();
            }
            catch (Exception ex)
            {


                syncError += ex.Message + Environment.NewLine;
            }

            // An empty message list means every step passed; any collected text is thrown, so true
            // is returned only on full success.
            if (syncError.Length > 0)
                throw new Exception(syncError);

            return true;
        }

        /// <summary>
        /// This is a must to do it after every sync expecially after deleting the RSA project.
        /// </summary>
        /// <returns><see langword="true"/> if the RSA view changed, view refreshed and the action done <see langword="false"/> otherwise.</returns>
        public bool RefereshView()
        {
            // Nothing is refreshed unless SyncMachineRunning has succeeded, and ReleaseAll clears
            // this flag again.
            if (!connected)
                return false;

            if (IsRSARunning())
            {
                // The view is refreshed only when interactive mode is off, meaning after a sync; a
                // second call returns false until the next sync.
                if (RSAApplication.Interactive == 0)
                {
                    RSAApplication.Interactive = 1;
                    RSAApplication.Project.ViewMngr.Refresh();
                    return true;
                }
            }
            return false;
        }

        private void CalcEngine_CalcMessage(IRobotCalcMessageSource _msgSource, IRobotCalcMessageSeverityLevel _msgSeverity, int _msgId, string _msgText, IRobotObjectType _objType, string _objSel)
        {
            // Messages with a negative id or empty text are dropped; severities other than error,
            // warning and note are ignored.
            if (_msgId >= 0 && _msgText.Length > 0)
            {
                switch (_msgSeverity)
                {
                    case IRobotCalcMessageSeverityLevel.I_CMSL_ERROR:
                        ErrorMsgs.Add(_msgText);
                        break;
                    case IRobotCalcMessageSeverityLevel.I_CMSL_WARNING:
                        WarningMsgs.Add(_msgText);
                        break;
                    case IRobotCalcMessageSeverityLevel.I_CMSL_NOTE:
                        NotesMsgs.Add(_msgText);
                        break;
                }
            }
        }

        /// <summary>
        /// This will created to let rsa works independently after exiting from dynamo
        /// </summary>
        public bool Close()
        {
            // Close disposes the helpers but keeps the server fields and the connected flag, so
            // Close followed by Dispose disposes each helper twice.
            if (connected)
            {
                ((Utils.ObjectUtils)ObjectUtils).Dispose();
                ((Utils.AnalyticalAttributesUtils)AnalyticalAttributesUtils).Dispose();
                ((Utils.LoadsUtils)LoadsUtils).Dispose();
                ((Utils.ResultUtils)ResultUtils).Dispose();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// This will released all servers before exiting from the sync transactions totally.
        /// </summary>
        /// <returns><see langword="true"/> if the RSA servers release successfully, <see langword="false"/> otherwise.</returns>
        public bool ReleaseAll()
        {
            // The view is refreshed before the fields are cleared, because RefereshView needs
            // RSAApplication.
            RefereshView();
            

            // Only local references are cleared here; the application itself keeps running.
            // RSAProject and RSAObjects are not cleared in this list.
            RSAApplication = null;
            RSAStructure = null;
            RSANodes = null;
            RSABars = null;
            RSALabels = null;
            RSACases = null;
            RSAResults = null;
            RSAExtremeResults = null;
            RSAFeResults = null;
            RSABarResults = null;
            RSABarForces = null;
            RSABarStresses = null;
            RSABarDeflections = null;
            RSABarDisplacements = null;
            RSANodeResults = null;
            RSANodeDisplacements = null;
            RSANodeReactions = null;
            connected = false;
            return true;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // There is no finalizer, so cleanup happens only through an explicit call to Dispose.
            Dispose(true);
        }

        /// <inheritdoc/>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                //dispose managed state (managed objects)
                ((Utils.ObjectUtils)ObjectUtils).Dispose();
                ((Utils.AnalyticalAttributesUtils)AnalyticalAttributesUtils).Dispose();
                ((Utils.LoadsUtils)LoadsUtils).Dispose();
                ((Utils.ResultUtils)ResultUtils).Dispose();

                ReleaseAll();
            }

        }

        /// <summary>
        /// Label groups larger than this go through one selection-based call in SyncLabels.
        /// </summary>
        internal const int MinNumberToUseMultiLabelSync = 5;
        /// <summary>
        /// Sample positions along a bar for its results and extremes.
        /// </summary>
        internal const int NumberOfDivisions = 11;
    }
}
