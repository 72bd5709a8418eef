/*
 * Tracks whether the open Revit document can be used by the seating commands, keeping the results
 * in one lazily created shared instance. TestProjectReady runs a UI check and a project check
 * against a Document, then writes both results through the ProjectReady and UIReady properties.
 * Those properties raise their change events only when the stored value actually flips, so
 * subscribers hear about transitions and not about every test. InitializeReady is a plain flag
 * with no event, and LicenseActive is read through from LicenseManager.
 */
using Autodesk.Revit.DB;
using ELDALIA.PBRevitUtils.Helpers;
using ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Licensing;
using System;

namespace ELDALIA.PerformanceSeating.Revit.core
{

    public class CommandValidations
    {
        /// <summary>
        /// The one shared instance, created the first time Instance is read.
        /// </summary>
        static CommandValidations _instance;
        private bool _projectReady = false;
        private bool _initializeReady = false;
        private bool _uiReady = false;

        // -------------------- EVENT --------------------
        public event EventHandler<bool> ProjectReadyChanged;
        public event EventHandler<bool> UiReadyChanged;

        // -------------------- PUBLIC PROPERTIES AND INSTANCE --------------------
        public static CommandValidations Instance
        {
            get
            {
                // Every later read returns the same object, so all flags and event subscribers are
                // shared across callers.
                if (_instance == null)
                {
                    _instance = new CommandValidations();
                }

                return _instance;
            }
        }

        public bool ProjectReady
        {
            get
            {
                return _projectReady;
            }
            private set
            {
                // Setting the same value again does nothing, so assigning true twice raises
                // ProjectReadyChanged only once.
                if (_projectReady != value)
                {
                    _projectReady = value;
                    OnProjectReadyChanged(value);
                }
            }
        }
        public bool InitializeReady
        {
            get { return _initializeReady; }
            set { _initializeReady = value; }
        }

        public bool UIReady
        {
            get
            {
                return _uiReady;
            }
            // Public setter, but like ProjectReady it raises its event only on a real change.
            set
            {
                if (_uiReady != value)
                {
                    _uiReady = value;
                    OnUiReadyChanged(value);
                }
            }
        }
        /// <summary>
        /// Read from LicenseManager on each access rather than stored here.
        /// </summary>
        public bool LicenseActive => LicenseManager.IsActive;
     

        // -------------------- CONSTRUCTORS --------------------
        private CommandValidations()
        {
        }

        // -------------------- PUBLIC METHODS --------------------
        /// <summary>
        /// Test if project is configurated as the Performance Seating requires.
        /// </summary>
        /// <param name="doc"></param>
        public static bool TestProjectReady(Document doc)
        {
            try
            {
                // Both checks finish before any flag is written, so if a check throws, no flag
                // changes.
                bool isUiReady = true, isProjectReady = true;

                if (!Instance.IsUiReady(doc))
                {
                    isUiReady = false;
                }
                if (!Instance.IsProjectReady(doc))
                {
                    isProjectReady = false;
                }

                // The setters run on every test, but events fire only when the result differs from
                // the last one: if UIReady was false and a project document is now tested,
                // UiReadyChanged fires with true.
                if (isUiReady)
                {
                    Instance.SetUiReady();
                }
                else
                {
                    Instance.SetUiNotReady();
                }
                if (isProjectReady)
                {
                    Instance.SetProjectReady();
                }
                else
                {
                    Instance.SetProjectNotReady();
                }


                // A family document gives false here even when every project check passes.
                return isProjectReady && isUiReady;
            }
            catch (Exception ex)
            {
                // Logged and printed, then rethrown so the caller still sees it; an exception
                // thrown by an event subscriber during a setter also ends up here.
                LogCommands.LogError(ex);
                Console.WriteLine(ex);
                throw;

            }
        }


        // -------------------- PRIVATE METHODS --------------------
        /// <summary>
        /// Check Project Readness.
        /// </summary>
        private bool IsProjectReady(Document doc)
        {
            // Checks run in this order and stop at the first failure, so later checks are skipped.
            if (!ProjectValidation.IsFamiliesReady(doc))
            {
                return false;
            }
            if (!ProjectValidation.IsProjectSchemaInitialized())
            {
                return false;
            }
            if (!ProjectValidation.IsProjectSchemaValid(doc))
            {
                return false;
            }

            if (!ProjectValidation.IsUpdatersEnabled(doc))
            {
                return false;
            }
            return true;
        }

        private bool IsUiReady(Document doc)
        {
            // Family documents are never UI-ready; any other document is.
            if (doc.IsFamilyDocument)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Sets the Project ready.
        /// </summary>
        private void SetProjectReady()
        {
            Instance.ProjectReady = true;
        }
        private void SetProjectNotReady()
        {
            Instance.ProjectReady = false;
        }
        private void SetUiReady()
        {
            Instance.UIReady = true;
        }
        private void SetUiNotReady()
        {
            Instance.UIReady = false;
        }
        /// <summary>
        /// These two change InitializeReady, which raises no event.
        /// </summary>
        private void SetInitializeReady()
        {
            Instance.InitializeReady = true;
        }
        private void SetInitializedNotReady()
        {
            Instance.InitializeReady = false;
        }

        /// <summary>
        /// The null-conditional call means raising with no subscribers does nothing; the sender is
        /// this instance.
        /// </summary>
        public virtual void OnProjectReadyChanged(bool projectReady)
        {
            ProjectReadyChanged?.Invoke(this, projectReady);
        }
        public virtual void OnUiReadyChanged(bool uiReady)
        {
            UiReadyChanged?.Invoke(this, uiReady);
        }
    }

}
