/*
 * Shows the user's recordings in a tree list with a toolbar and context menu, and keeps that list
 * in step with events from the client's message bus. The control acts as the list's host:
 * GetDataTable defines the columns, GetDataRow fills one row per recording, CustomizeColumns
 * styles them, and IsArgsVisible filters rows by the known/unknown toggle. InitArgs runs a
 * LoadWorker and AfterInit then creates the CountWorker; RefreshData reuses both, so it depends on
 * that order. Moving the focus drives the preview: a recording already on disk goes straight to
 * the viewer, and any other is downloaded first and shown when the download completes. Menu
 * commands and bus events such as new, updated and removed recordings each hand the work to a
 * worker or to another module.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;

using log4net;
using DevExpress.XtraTreeList;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraBars;

using PELDEBEX.Client.Icon;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Background;
using PELDEBEX.Client.Framework.Background.Types;
using PELDEBEX.Client.Framework.Background.EventArgs;
using PELDEBEX.Client.Framework.Default;
using PELDEBEX.Client.Framework.Default.Types;
using PELDEBEX.Client.Framework.Default.EventArgs;
using PELDEBEX.Client.Framework.Main.PreviewPanel;
using PELDEBEX.Client.Framework.Main.PreviewPanel.EventArgs;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Client.Framework.Main.NewItemPanel;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Recording.Action.EventArgs;
using PELDEBEX.Client.Framework.Recording.Viewer.EventArgs;
using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.Config.ClientPrompt;
using PELDEBEX.Client.Global;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.License;
using PELDEBEX.ServerCluster.Recording;

namespace PELDEBEX.Client.Recording.LogPanel
{
    [ModuleAttribute("Recording.LogPanel.Modules.ctrlRecordingLog")]
    public sealed class ctrlRecordingLog : BaseUserControl, ITreeListHost<NewRecordingEventArgs>
    {
        #region Private constants

        /// <summary>
        /// Static so that the static column-header paint handler can log through it as well as the
        /// instance methods.
        /// </summary>
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Member variables

        /// <summary>
        /// Server proxy captured when the control is built; only Find uses it, for item-relation
        /// lookups.
        /// </summary>
        private readonly IClientImpl m_server = ServerProvider.Server;

        /// <summary>
        /// Assigned in AfterInit and reset by RefreshData; it stays null until AfterInit gets past
        /// its three setup calls.
        /// </summary>
        private CountWorker<NewRecordingEventArgs> m_countWorker;

        /// <summary>
        /// Image indexes for the two states of the known/unknown button; SetMenuCaption compares
        /// the button's current ImageIndex with m_indexUnknown, so the image also records which
        /// state the caption should show.
        /// </summary>
        private int m_indexProcessed;
        private int m_indexUnknown;
        /// <summary>
        /// Created once in InitArgs and run again by RefreshData on every reconnect.
        /// </summary>
        private LoadWorker m_loadWorker;

        /// <summary>
        /// Delegate type used to queue ChangeUILanguage onto the UI thread when the language event
        /// arrives on another thread.
        /// </summary>
        private delegate void ChangeUILanguageDlg();
        /// <summary>
        /// Built the first time a download completes off the UI thread, then reused for every later
        /// BeginInvoke.
        /// </summary>
        private Action<bool, List<NewRecordingEventArgs>> m_completeDlg;
        /// <summary>
        /// Focused recording at the most recent Preview call; the progress handler and _Preview's
        /// log message read it, so it follows the latest focus rather than the item a running
        /// download was started for.
        /// </summary>
        private NewRecordingEventArgs m_previewArgs;
        /// <summary>
        /// Created only when a focused recording still has to be downloaded; the completion handler
        /// sets it back to null, so the next download builds a fresh worker and subscribes its
        /// three handlers again.
        /// </summary>
        private DownloadWorker m_previewWorker;

        #endregion

        #region Constructor

        /// <summary>
        /// InitializeComponent must run first because InitControls and InitEvents configure the
        /// controls it creates; handlers are registered on the bus last, once the list and menus
        /// are ready to receive events.
        /// </summary>
        public ctrlRecordingLog()
        {
            InitializeComponent();

            InitControls();
            InitEvents();

            RegisterHandlers();
        }

        #endregion

        #region Private methods

        private void InitControls()
        {
            // prevent the subcontrols from being added individually
            SuspendLayout();

            // Every menu image index below refers to this shared image list, so it is assigned
            // before the indexes.
            m_barManager.Images = ControlIconList.ImageList;
            m_mnuOpen.ImageIndex = ControlIconList.Play;
            m_mnuRemove.ImageIndex = ControlIconList.Remove;
            // The known/unknown button starts with the Known image, which matches IsKnown being
            // true while the check button is up.
            m_mnuProcessedUnknown.ImageIndex = ControlIconList.Known;

            m_indexProcessed = ControlIconList.Known;
            m_indexUnknown = ControlIconList.Unknown;

            m_mnuCopy.ImageIndex = ControlIconList.Copy;
            m_mnuFind.ImageIndex = ControlIconList.Find;
            m_mnuComment.ImageIndex = ControlIconList.Comment;

            // Both flags are false in the component setup and are switched on here at run time.
            m_lvwList.EnableHighlight = true;
            m_lvwList.EnableKeyEvents = true;

            m_barManager.SetPopupContextMenu(m_lvwList, m_ppuMain);

            // Rows can be dragged out of the list, but with AllowDrop off nothing can be dropped
            // onto it.
            m_lvwList.OptionsBehavior.DragNodes = true;
            m_lvwList.AllowDrop = false;

            // initialize menu caption
            SetMenuCaption();
            SetMenuHint();

            // resume SubControls's layout logic
            ResumeLayout(false);
        }

        private void InitEvents()
        {
            // Loading the data waits until the control has been fully painted, not just
            // constructed.
            FullyPainted += ctrlRecordingLog_FullyPainted;

            // A focus change starts Preview and a selection change re-evaluates which menu items
            // are enabled.
            m_lvwList.AsyncFocusedNodeChanged += m_lvwList_AsyncFocusedArgsChanged;
            m_lvwList.AsyncSelectionChanged += m_lvwList_SelectionChanged;

            m_lvwList.CustomDrawColumnHeader += m_lvwList_CustomDrawColumnHeader;

            m_lvwList.KeyOpen += m_lvwList_KeyOpen;
            m_lvwList.KeyDelete += m_lvwList_KeyDelete;
            m_lvwList.NodesHighlighted += m_lvwList_NodesHighlighted;

            m_mnuOpen.ItemClick += menu_ItemClick;
            m_mnuRemove.ItemClick += menu_ItemClick;
            // The known/unknown item is a check button, so it is hooked on DownChanged rather than
            // ItemClick; menu_ItemClick tells all the items apart by e.Item.
            m_mnuProcessedUnknown.DownChanged += menu_ItemClick;
            m_mnuMarkRead.ItemClick += menu_ItemClick;
            m_mnuMarkUnread.ItemClick += menu_ItemClick;
            m_mnuCopy.ItemClick += menu_ItemClick;
            m_mnuFind.ItemClick += menu_ItemClick;
            m_mnuComment.ItemClick += menu_ItemClick;

            // A static service event; Dispose removes this subscription.
            LanguageService.OnLanguageChanged += LanguageService_OnLanguageChanged;
        }

        private void ctrlRecordingLog_FullyPainted(object sender, EventArgs e)
        {
            // The list is given this control as its host for loading.
            m_lvwList.LoadData(this);
        }

        public override void RegisterHandlers()
        {
            base.RegisterHandlers();

            // The preview panel event is registered on this module's own Events; the viewer's
            // MediaPlaying event is registered in OnPanelCreated instead, and DisposeModule
            // removes each of them.
            Events.AddSupportedEvent("Main.PreviewPanel.Modules.ctrlPreview", "Main.PreviewPanel.EventKeys.PreviewPanelCreated", OnPanelCreated);

            // These bus keys are registered on the default module; DisposeModule removes the same
            // keys with the same handlers.
            ModuleInfoCollection.DefaultModule.AddSupportedEvent("Recording.Action.EventKeys.NewRecording", OnNewRecording);
            ModuleInfoCollection.DefaultModule.AddSupportedEvent("Default.EventKeys.ConnectionStatus", OnConnectionStatus);
            ModuleInfoCollection.DefaultModule.AddSupportedEvent("Default.EventKeys.ItemUpdated", OnItemUpdated);

            ModuleInfoCollection.DefaultModule.AddSupportedEvent("Recording.Action.EventKeys.RemoveRecording", OnRemoveRecordingItem);
        }

        private ItemDirection Direction
        {
            // A pressed check button means Outgoing and a released one means Incoming; Find uses
            // this to choose which relation to follow.
            get { return m_mnuIncomingOutgoing.Down ? ItemDirection.Outgoing : ItemDirection.Incoming; }
        }

        private bool IsKnown
        {
            // Inverted: the view shows known items while the toggle is up and unknown items while
            // it is down.
            get { return !m_mnuProcessedUnknown.Down; }
        }

        public ctrlBaseTreeList<NewRecordingEventArgs> TreeList
        {
            get { return m_lvwList; }
        }

        /// <summary>
        /// Exceptions from the load worker are caught here, logged and shown with their full text
        /// instead of reaching the caller.
        /// </summary>
        public void InitArgs()
        {
            try
            {
                m_loadWorker = new LoadWorker(this);
                // Same worker run as RefreshData except for the first flag, which is true here and
                // false there.
                m_loadWorker.Run(true, true, false, Global.Global.FrmMain);
            }
            catch (Exception ex)
            {
                m_logger.Error(string.Format("Failed to load '{0}' list!", ItemType.Recording.ToString().ToLower()), ex);
                PELDEBEXMessageBox.Show(string.Format("Failed to load '{0}' list!\r\n{1}", ItemType.Recording.ToString().ToLower(), ex));
            }
        }

        /// <summary>
        /// The CountWorker is created only after the filter, column captions and buttons have been
        /// set up, so an exception in any of those leaves it unassigned.
        /// </summary>
        public void AfterInit()
        {
            try
            {
                SetDataFilter();
                SetColName();
                SetButtons();

                m_countWorker = new CountWorker<NewRecordingEventArgs>(ItemType.Recording, m_lvwList);

                m_lvwList.MoveFocusToTop();
            }
            catch (Exception ex)
            {
                m_logger.Error(string.Format("Failed to load '{0}' list!", ItemType.Recording.ToString().ToLower()), ex);
                PELDEBEXMessageBox.Show(string.Format("Failed to load '{0}' list!\r\n{1}", ItemType.Recording.ToString().ToLower(), ex));
            }
        }

        /// <summary>
        /// Always returns true. The row icon depends on the recording type and on whether a comment
        /// is attached: for example a PhoneCall with a non-empty CommentId gets PhoneCallComment,
        /// and one without gets PhoneCallList. Any type other than Recording or PhoneCall falls to
        /// the voicemail icons.
        /// </summary>
        public bool GetDataRow(NewRecordingEventArgs log, DataRow row)
        {
            row["UID"] = log.UID;
            row["ParentID"] = log.ParentID;
            row["ImageIndex"] = log.ImageIndex;

            int index;
            if (log.Recording.TypeEnum == RecordingType.Recording) index = (log.CommentId != Guid.Empty) ? ControlIconList.RecordingComment : ControlIconList.Recording;
            else if (log.Recording.TypeEnum == RecordingType.PhoneCall) index = (log.CommentId != Guid.Empty) ? ControlIconList.PhoneCallComment : ControlIconList.PhoneCallList;
            else index = (log.CommentId != Guid.Empty) ? ControlIconList.VoicemailComment : ControlIconList.VoicemailList;
            // The row stores the Image object itself, taken from the shared image list, not the
            // index.
            row["Recording"] = ControlIconList.ImageList.Images[index];

            row["Subject"] = log.Recording.Name;

            // Both times pass through ToLocalTime before display.
            row["StartTime"] = log.Recording.StartTime.ToLocalTime();
            row["EndTime"] = log.Recording.EndTime.ToLocalTime();
            // Convert.ToInt32 turns the duration into whole seconds; 125 becomes a TimeSpan of 2
            // minutes 5 seconds, which formatDuration then renders as text.
            row["Duration"] = Format.formatDuration(new TimeSpan(0, 0, Convert.ToInt32(log.Recording.Duration)));

            return true;
        }

        /// <summary>
        /// Column names and types must match the keys GetDataRow writes. UID is the primary key, so
        /// the DataTable rejects a second row with the same UID.
        /// </summary>
        public DataTable GetDataTable()
        {
            DataTable dtbl = new DataTable("RecordingLog");
            dtbl.PrimaryKey = new DataColumn[] {
					dtbl.Columns.Add("UID", typeof(string))
                };
            dtbl.Columns.Add("ParentID", typeof(string));
            dtbl.Columns.Add("ImageIndex", typeof(int));
            dtbl.Columns.Add("Recording", typeof(Image));
            dtbl.Columns.Add("Subject", typeof(string));
            dtbl.Columns.Add("StartTime", typeof(DateTime));
            dtbl.Columns.Add("EndTime", typeof(DateTime));
            dtbl.Columns.Add("Duration", typeof(string));
            return dtbl;
        }

        public void CustomizeColumns()
        {
            // Clip mode draws each icon at its own size in a borderless cell instead of stretching
            // it.
            RepositoryItemPictureEdit picRecording = new RepositoryItemPictureEdit
                {
                    BorderStyle = BorderStyles.NoBorder,
                    SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Clip,
                    Name = "picRecording"
                };

            // The icon column is locked down: no editing, focus, moving, resizing or sorting, and
            // it is hidden from the customization form; its blank caption leaves the header free
            // for the icon drawn in CustomDrawColumnHeader.
            m_lvwList.Columns["Recording"].ColumnEdit = picRecording;
            m_lvwList.Columns["Recording"].Caption = " ";
            m_lvwList.Columns["Recording"].Width = 20;
            m_lvwList.Columns["Recording"].OptionsColumn.AllowEdit = false;
            m_lvwList.Columns["Recording"].OptionsColumn.AllowFocus = false;
            m_lvwList.Columns["Recording"].OptionsColumn.AllowMove = false;
            m_lvwList.Columns["Recording"].OptionsColumn.AllowMoveToCustomizationForm = false;
            m_lvwList.Columns["Recording"].OptionsColumn.AllowSize = false;
            m_lvwList.Columns["Recording"].OptionsColumn.AllowSort = false;
            m_lvwList.Columns["Recording"].OptionsColumn.FixedWidth = true;
            m_lvwList.Columns["Recording"].OptionsColumn.ReadOnly = true;
            m_lvwList.Columns["Recording"].OptionsColumn.ShowInCustomizationForm = false;

            m_lvwList.Columns["Subject"].Width = 200;

            // The "g" format string shows the short date with the short time.
            m_lvwList.Columns["StartTime"].Format.FormatType = DevExpress.Utils.FormatType.DateTime;
            m_lvwList.Columns["StartTime"].Format.FormatString = "g";
            m_lvwList.Columns["EndTime"].Format.FormatType = DevExpress.Utils.FormatType.DateTime;
            m_lvwList.Columns["EndTime"].Format.FormatString = "g";
            m_lvwList.Columns["Duration"].Width = 20;

            // Newest first is only a default; a sort the list already has is kept.
            if (m_lvwList.SortedColumnCount == 0) m_lvwList.Columns["StartTime"].SortOrder = SortOrder.Descending;
        }

        public bool IsArgsVisible(NewRecordingEventArgs args)
        {
            // A row is shown only when its IsKnown flag equals the toolbar toggle, so pressing the
            // toggle swaps the whole visible set.
            return args.IsKnown == IsKnown;
        }

        public bool IsFilteringAllowed()
        {
            return false;
        }

        /// <summary>
        /// Marks the item as read when the viewer starts playing. Nothing happens unless the URL played
        /// is the focused recording's file; a different file or no focus changes nothing.
        /// </summary>
        private EventArgs OnMediaPlaying(string key, object sender, EventArgs e)
        {
            MediaPlayingArgs args = (MediaPlayingArgs)e;

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // Returning from inside the try still runs the finally block, so the cursor is
                // restored on this path too.
                if (m_lvwList.FocusedNode == null) return null;

                NewRecordingEventArgs recording = (NewRecordingEventArgs)m_lvwList.FocusedNode.Tag;
                // A plain string comparison of the path and the URL. MarkReadUnread(true) then
                // works on the whole current selection, which can include rows other than the
                // focused one.
                if (recording.BinaryFilePath == args.Url)
                    MarkReadUnread(true);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            return null;
        }

        private EventArgs OnNewRecording(string key, object sender, EventArgs e)
        {
            NewRecordingEventArgs args = (NewRecordingEventArgs)e;

            // The row is added before the file check, so the recording appears in the list even
            // while its binary is still missing.
            m_lvwList.AddArgs(args);

            if (!Disk.IsValidFile(args.BinaryFilePath))
            {
                List<RequestInfo> requests = new List<RequestInfo>();
                // A missing binary is queued with the background manager as a DownloadBinary
                // request under the RecordingLoader name; the list is passed as the request's
                // owner.
                requests.Add(new RequestInfo(m_lvwList, RequestType.DownloadBinary, ItemType.Recording, args.Recording.Id, null, args));
                Actions.PerformAction("Background.Modules.BackgroundManager", "Background.SupportedKeys.AddRequests", "RecordingLoader", new RequestEventArgs(requests));
            }

            return null;
        }

        private EventArgs OnConnectionStatus(string key, object sender, EventArgs e)
        {
            ConnectionStatusEventArgs args = (ConnectionStatusEventArgs)e;
            // Only a change to Connected triggers a reload; every other status returns at once.
            if (args.Connected != ConnectionStatus.Connected) return null;

            m_logger.DebugFormat("Reloading {0} list...", "recording");

            // The relogin progress form is optional and is stepped only when one is supplied.
            if (args.FrmProgress != null)
                args.FrmProgress.step(string.Format(LanguageService.GetString("Progress.Relogin.4"), "recording"));

            // BeginInvoke queues the reload on the control's UI thread and returns without waiting
            // for it.
            BeginInvoke((MethodInvoker)delegate()
            {
                RefreshData();
            });

            return null;
        }

        private EventArgs OnPanelCreated(string key, object sender, EventArgs e)
        {
            ShowTabPageEventArgs args = (ShowTabPageEventArgs)e;
            // Only creation of the Recording tab page matters here.
            if (args.Type != PELDEBEX.Client.Framework.Main.NewItemPanel.TabPage.Recording) return null;

            // Removing before adding keeps exactly one MediaPlaying subscription when the panel is
            // created more than once.
            Events.RemoveSupportedEvent("Recording.Viewer.Modules.ctrlRecordingViewer", "Recording.Viewer.EventKeys.MediaPlaying", OnMediaPlaying);
            Events.AddSupportedEvent("Recording.Viewer.Modules.ctrlRecordingViewer", "Recording.Viewer.EventKeys.MediaPlaying", OnMediaPlaying);

            // Replays the focus and selection handlers with null arguments so the preview and the
            // menu items match the current list state; neither handler reads its arguments.
            m_lvwList_AsyncFocusedArgsChanged(this, null);
            m_lvwList_SelectionChanged(this, null);

            return null;
        }

        private EventArgs OnItemUpdated(string key, object sender, EventArgs e)
        {
            // Updates the list raised itself are skipped, so the list does not reapply its own
            // changes.
            if (sender == m_lvwList) return null;
            // The exact generic type is required; updates for other item types, and any subclass
            // of this type, are ignored.
            if (e.GetType() != typeof(ItemUpdatedEventArgs<NewRecordingEventArgs>)) return null;

            ItemUpdatedEventArgs<NewRecordingEventArgs> args = (ItemUpdatedEventArgs<NewRecordingEventArgs>)e;
            for (int i = 0; i < args.Args.Count; i++)
            {
                NewRecordingEventArgs arg = args.Args[i];
                NewRecordingEventArgs item = m_lvwList.FindArgs(arg.UID);
                // Updates for UIDs not in this list are skipped without error.
                if (item == null) continue;

                switch (args.Type)
                {
                    #region recording comment

                    case ItemUpdatedType.Comment:
                        item.CommentId = arg.CommentId;
                        // Only the values carried by the update are copied onto the list's own
                        // item; the comment case is the only one that passes true as the second
                        // flag to UpdateArgs.
                        m_lvwList.UpdateArgs(item, false, true);
                        break;

                    #endregion

                    #region recording binary

                    case ItemUpdatedType.Binary:
                        // A newly arrived binary also marks an unread item as read; both branches
                        // then refresh the row in the same way.
                        item.BinaryFilePath = arg.BinaryFilePath;

                        if (!item.IsRead)
                        {
                            item.IsRead = true;
                            m_lvwList.UpdateArgs(item, false, false);
                        }
                        else m_lvwList.UpdateArgs(item, false, false);
                        break;

                    #endregion

                    #region known/unknown

                    case ItemUpdatedType.KnownUnknown:
                        item.IsKnown = arg.IsKnown;
                        // The known/unknown case is the only one that passes true as the first
                        // flag, and changing IsKnown decides whether the row passes IsArgsVisible.
                        m_lvwList.UpdateArgs(item, true, false);
                        break;

                    #endregion

                    #region read/unread

                    case ItemUpdatedType.ReadUnread:
                        item.IsRead = arg.IsRead;
                        m_lvwList.UpdateArgs(item, false, false);
                        break;

                    #endregion
                }
            }

            return null;
        }

        private void RefreshData()
        {
            // IfLoading stays set for the whole reload and is cleared in finally, even when the
            // reload fails.
            m_lvwList.IfLoading = true;

            try
            {
                // Needs both m_loadWorker from InitArgs and m_countWorker from AfterInit; if
                // either is missing, the exception is caught below and shown as a reload failure.
                m_loadWorker.Run(false, true, false, Global.Global.FrmMain);
                m_countWorker.ResetCount();
                m_lvwList.MoveFocusToTop();
            }
            catch (Exception ex)
            {
                m_logger.Error(string.Format("Failed to reload '{0}' list!", ItemType.Recording.ToString().ToLower()), ex);
                PELDEBEXMessageBox.Show(string.Format("Failed to reload '{0}' list!\r\n{1}", ItemType.Recording.ToString().ToLower(), ex));
            }
            finally
            {
                m_lvwList.IfLoading = false;
            }
        }

        private void SetDataFilter()
        {
            m_lvwList.RefreshFilter();
        }

        private void SwitchKnownUnknown()
        {
            // Caption and image follow the button's new Down state, and the image index is what
            // SetMenuCaption reads later on a language change.
            if (m_mnuProcessedUnknown.Down)
            {
                m_mnuProcessedUnknown.Caption = LanguageService.GetString("Common.Menu.Unknown");
                m_mnuProcessedUnknown.ImageIndex = m_indexUnknown;
            }
            else
            {
                m_mnuProcessedUnknown.Caption = LanguageService.GetString("Common.Menu.Known");
                m_mnuProcessedUnknown.ImageIndex = m_indexProcessed;
            }

            // Reapplies the filter so IsArgsVisible is evaluated against the new toggle, then
            // updates the buttons and returns focus to the list.
            RefreshSwitch();
        }

        private void RefreshSwitch()
        {
            SetDataFilter();
            SetButtons();
            m_lvwList.Focus();
        }

        private void Find()
        {
            // Only the first selected item is looked up, whatever the size of the selection.
            IList<NewRecordingEventArgs> args = m_lvwList.SelectionArgs;
            if (args.Count == 0) return;
            NewRecordingEventArgs arg = args[0];

            // The user's own relations are tried first, and the shared ones only when there are
            // none.
            IList<ItemRelation> irs = m_server.ItemRelationDB
                .ListAll(Global.Global.LoginUserId, ItemType.Recording, arg.Recording.Id);
            if (irs.Count == 0) irs = m_server.ItemRelationDB
                .ListAllShared(Global.Global.LoginUserId, ItemType.Recording, arg.Recording.Id);
            if (irs.Count == 0) return;

            int index = -1;
            // The first relation whose direction matches the toolbar toggle wins; for example,
            // with relations [Incoming, Outgoing] and the toggle up, index 0 is used. If none
            // matches, nothing happens.
            for (int i = 0; i < irs.Count; i++)
                if (irs[i].Direction == Direction)
                {
                    index = i;
                    break;
                }
            if (index == -1) return;

            // The relation's left side is the entity that gets shown.
            EntityBase entity = new EntityBase(irs[index].LeftType, irs[index].LeftId);
            LinkClient(entity);
        }

        private void LinkClient(EntityBase entity)
        {
            // The entity item is fetched before the type check, so a lookup happens even for types
            // that are then dropped.
            IEntityItem entityItem = CommonDB.GetEntityItem(entity);

            EntityType et;

            // Only business, contact, client and calendar items are passed on; any other entity
            // type returns silently.
            if (entity.EntityType == EntityType.Business) et = EntityType.Business;
            else if (entity.EntityType == EntityType.Contact) et = EntityType.Contact;
            else if (entity.EntityType == EntityType.Client) et = EntityType.Client;
            else if (entity.EntityType == EntityType.CalendarItem) et = EntityType.CalendarItem;
            else return;

            SelectItemsArgs args = new SelectItemsArgs(et, new[] { entityItem });
            // Hands the item to the business panel's primary module to be selected there.
            ModuleInfoCollection.InstanceOf()["Main.BusinessPanel.Modules.ctrlBusinessPanel"].PrimaryModule.PerformAction("Main.BusinessPanel.SupportedKeys.SelectItems", this, args);
        }

        private void SetButtons()
        {
            // BeginUpdate and EndUpdate batch all the menu changes below, and EndUpdate is in
            // finally so an exception cannot leave the bar manager in update mode.
            m_barManager.BeginUpdate();
            try
            {
                // Comment needs exactly one selected row, unlike the other commands, which need at
                // least one.
                m_mnuComment.Enabled = m_lvwList.Selection.Count == 1;

                if (m_lvwList.Selection.Count == 0)
                {
                    m_mnuOpen.Enabled = m_mnuRemove.Enabled
                        = m_mnuCopy.Enabled
                        = m_mnuMarkRead.Enabled = m_mnuMarkUnread.Enabled = false;
                }
                else
                {
                    m_mnuOpen.Enabled = m_mnuRemove.Enabled
                        = m_mnuCopy.Enabled = true;

                    // Each flag is cleared by one counter-example. With three rows selected, two
                    // read and one unread, both flags end false and both mark items are enabled;
                    // if all three are read, only Mark as Unread is enabled.
                    bool ifAllRead = true, ifAllUnread = true;
					for (int i = 0; i < m_lvwList.Selection.Count; i++)
					{
                        NewRecordingEventArgs args = m_lvwList.FindArgs(m_lvwList.Selection[i]);
						if (args.IsRead) ifAllUnread = false;
						else ifAllRead = false;
					}
                    m_mnuMarkRead.Enabled = !ifAllRead;
                    m_mnuMarkUnread.Enabled = !ifAllUnread;
                }

                // Once the comment feature is off, this sets the item to Never and nothing here
                // sets it visible again.
                if (!Global.Global.IsEnabled(ClientFeatureType.Comment)) m_mnuComment.Visibility = BarItemVisibility.Never;

                // Delete visibility is recomputed from the permission on every call, whatever the
                // selection.
                if (Administration.IsAllowed(Permission.AllowDeleteItems)) m_mnuRemove.Visibility = BarItemVisibility.Always;
                else m_mnuRemove.Visibility = BarItemVisibility.Never;
            }
            finally
            {
                m_barManager.EndUpdate();
            }
        }

        private void Open()
        {
            IList<NewRecordingEventArgs> args = m_lvwList.SelectionArgs;

            // Each open builds a new worker for the current selection; failures are logged and
            // shown with the exception message only.
            OpenWorker worker = new OpenWorker(m_lvwList);
            try
            {
                worker.Run(args, true, true, Global.Global.FrmMain);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to open items!", ex);

                string caption = LanguageService.GetString("Common.Message.OpenFailed.Caption");
                PELDEBEXMessageBox.Show(this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void Copy()
        {
            IList<NewRecordingEventArgs> args = m_lvwList.SelectionArgs;

            // Same pattern as Open with a CopyWorker: a new worker per call, and errors are
            // reported rather than rethrown.
            CopyWorker worker = new CopyWorker(m_lvwList);
            try
            {
                worker.Run(args, true, true, Global.Global.FrmMain);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to copy items!", ex);

                string caption = LanguageService.GetString("Common.Message.CopyFailed.Caption");
                PELDEBEXMessageBox.Show(this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void Remove()
        {
            // The viewer is reset before the confirmation prompt, so it is cleared even when the
            // user answers No.
            Actions.PerformAction("Recording.Viewer.Modules.ctrlRecordingViewer", "Recording.Viewer.SupportedKeys.Reset", this, null);

            IList<NewRecordingEventArgs> args = m_lvwList.SelectionArgs;

            // The prompt appears when the count reaches the configured threshold: with a threshold
            // of 5, deleting 5 items asks first and deleting 4 does not.
            if (args.Count >= Prompt.LogItemsConfirmDelete)
            {
                string msg = string.Format(LanguageService.GetString("Message.Recording.1"),
                    args.Count);
                string caption = LanguageService.GetString("Message.Recording.2");
                if(PELDEBEXMessageBox.Show(this, msg, caption,
                     MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;
            }

            try
            {
                RemoveWorker worker = new RemoveWorker(m_lvwList);
                worker.Run(args);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to remove items!", ex);

                string caption = LanguageService.GetString("Common.Message.RemoveFailed.Caption");
                PELDEBEXMessageBox.Show(this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void MarkReadUnread(bool ifRead)
        {
            IList<NewRecordingEventArgs> args = m_lvwList.SelectionArgs;

            // This only changes highlighting, passing the inverse of ifRead; the MarkReadWorker
            // runs in the other overload, which the NodesHighlighted handler calls.
            if (args.Count == 1) m_lvwList.HighlightArgs(args[0], !ifRead);
            else m_lvwList.HighlightArgsRange(args, !ifRead);
        }

        private void MarkReadUnread(IList<NewRecordingEventArgs> args)
        {
            try
            {
                // A new MarkReadWorker is run for every batch of rows; failures are logged and
                // shown as a message box.
                MarkReadWorker worker = new MarkReadWorker(m_lvwList);
                worker.Run(args);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to mark read items!", ex);

                string caption = LanguageService.GetString("Common.Message.MarkReadUnreadFailed.Caption");
                PELDEBEXMessageBox.Show(this, ex.Message, caption,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void Preview()
        {
            NewRecordingEventArgs args = m_lvwList.FocusedArgs;
            m_previewArgs = args;

            // A null focus or a binary already on disk needs no download, so any running download
            // is cancelled and _Preview loads or resets the viewer directly.
            if (args == null || Disk.IsValidFile(args.BinaryFilePath))
            {
                if (m_previewWorker != null && m_previewWorker.InProgress) m_previewWorker.Cancel();
                _Preview(args);
            }
            else
            {
                if (m_previewWorker == null)
                {
                    // The three handlers are attached only when the worker is created; reusing the
                    // same instance avoids subscribing twice.
                    m_previewWorker = new DownloadWorker(m_lvwList);
                    m_previewWorker.WorkerCompleted += m_previewWorker_WorkerCompleted;
                    m_previewWorker.WorkerException += m_previewWorker_WorkerException;
                    m_previewWorker.WorkerProgress += m_previewWorker_WorkerProgress;
                }

                try
                {
                    // BeginRun returns at once, and the result arrives later through
                    // WorkerCompleted; only exceptions thrown while starting are caught here.
                    m_previewWorker.BeginRun(new List<NewRecordingEventArgs> { args }, false, false, null);
                }
                catch (Exception ex)
                {
                    m_logger.Error(ex);

                    string caption = LanguageService.GetString("Common.Message.PreviewFailed.Caption");
                    PELDEBEXMessageBox.Show(ex.Message, caption);
                }
            }
        }

        private void m_previewWorker_WorkerProgress(object sender, long current, long total, string message)
        {
            // Progress for a total below 51200 is not forwarded: a total of 40000 returns here,
            // while 60000 sends the viewer loading arguments with the recording name, end time,
            // total and current values.
            if (total < 51200) return;

            Actions.PerformAction("Recording.Viewer.Modules.ctrlRecordingViewer", "Recording.Viewer.SupportedKeys.Loading", this, new LoadingRecordingEventArgs(
                    m_previewArgs.Recording.Name, m_previewArgs.Recording.EndTime, total, current));
        }

        private void m_previewWorker_WorkerException(object sender, Exception ex)
        {
            string caption = LanguageService.GetString("Common.Message.PreviewFailed.Caption");
            PELDEBEXMessageBox.Show(this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void m_previewWorker_WorkerCompleted(object sender, bool ifSuccessful, IList<NewRecordingEventArgs> ret)
        {
            // Cleared first, so the next Preview that needs a download builds a new worker.
            m_previewWorker = null;

            // The completion may arrive off the UI thread; if so, OnComplete is queued there with
            // the cached delegate.
            if (InvokeRequired)
            {
                if (m_completeDlg == null) m_completeDlg = OnComplete;
                BeginInvoke(m_completeDlg, new object[] { ifSuccessful, ret });
            }
            else OnComplete(ifSuccessful, ret);
        }

        private void OnComplete(bool ifSuccessful, IList<NewRecordingEventArgs> ret)
        {
            // A failed download leaves the viewer as it was; an empty result list resets it.
            if (!ifSuccessful) return;
            _Preview(ret.Count == 0 ? null : ret[0]);
        }

        private void _Preview(NewRecordingEventArgs args)
        {
            if (args != null)
            {
                // The log message reads m_previewArgs, but the viewer receives the path of args.
                m_logger.DebugFormat("onComplete: loading preview '{0}'...", m_previewArgs.BinaryFilePath);
                Actions.PerformAction("Recording.Viewer.Modules.ctrlRecordingViewer", "Recording.Viewer.SupportedKeys.Load", this,
                    new LoadRecordingEventArgs(args.BinaryFilePath));
            }
            else
            {
                m_logger.Debug("onComplete: reset preview...");
                Actions.PerformAction("Recording.Viewer.Modules.ctrlRecordingViewer", "Recording.Viewer.SupportedKeys.Reset", this, null);
            }
        }

        #endregion

        #region Event handlers

        private void menu_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The cursor in place before the command is saved and put back in finally, even when a
            // command throws.
            Cursor tmp = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Exactly one command runs per event, chosen by which menu item raised it; items
                // not listed here do nothing.
                if (e.Item == m_mnuOpen) Open();
                else if (e.Item == m_mnuRemove) Remove();
                else if (e.Item == m_mnuCopy) Copy();
                else if (e.Item == m_mnuMarkRead) MarkReadUnread(true);
                else if (e.Item == m_mnuMarkUnread) MarkReadUnread(false);
                else if (e.Item == m_mnuProcessedUnknown) SwitchKnownUnknown();
                else if (e.Item == m_mnuFind) Find();
                else if (e.Item == m_mnuComment) ShowComment();
            }
            finally
            {
                Cursor.Current = tmp;
            }
        }

        private void ShowComment()
        {
            IList<NewRecordingEventArgs> args = m_lvwList.SelectionArgs;

            CommentWorker worker = new CommentWorker(m_lvwList);
            try
            {
                worker.Run(args, true, true, Global.Global.FrmMain);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to show comment!", ex);

                string caption = LanguageService.GetString("Common.Message.ShowCommentFailed.Caption");
                PELDEBEXMessageBox.Show(this, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void m_lvwList_AsyncFocusedArgsChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            // Focus changes are ignored until the application reports it has finished loading, so
            // the initial load does not start previews.
            if (!Global.Global.IsFinishedLoading) return;

            NewRecordingEventArgs args = m_lvwList.FocusedArgs;
            if (args == null) m_logger.Debug("FocusedNodeChanged: null");
            else m_logger.DebugFormat("FocusedNodeChanged: '{0}'", args.BinaryFilePath);
            Preview();
        }

        private void m_lvwList_SelectionChanged(object sender, EventArgs e)
        {
            SetButtons();
        }

        private void m_lvwList_KeyOpen(object sender, IList<NewRecordingEventArgs> objects, KeyEventArgs e)
        {
            Cursor tmp = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // The key uses the same enablement as the menu item, so it does nothing when no
                // rows are selected.
                if (m_mnuOpen.Enabled) Open();
            }
            finally
            {
                Cursor.Current = tmp;
            }
        }

        private void m_lvwList_KeyDelete(object sender, IList<NewRecordingEventArgs> objects, KeyEventArgs e)
        {
            // Permission is checked directly because the Delete item being hidden does not stop
            // the key event; the menu's Enabled state is checked as well.
            if (!Administration.IsAllowed(Permission.AllowDeleteItems)) return;

            Cursor tmp = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                if (m_mnuRemove.Enabled) Remove();
            }
            finally
            {
                Cursor.Current = tmp;
            }
        }

        private void m_lvwList_NodesHighlighted(object sender, IList<NewRecordingEventArgs> objects, KeyEventArgs e)
        {
            List<NewRecordingEventArgs> list = new List<NewRecordingEventArgs>();
            // Copies the rows into a new List before handing them to the worker.
            for (int i = 0; i < objects.Count; i++) list.Add(objects[i]);
            MarkReadUnread(list);
        }

        private static void m_lvwList_CustomDrawColumnHeader(object sender, CustomDrawColumnHeaderEventArgs e)
        {
            try
            {
                // Only the Recording icon column gets special painting, and only while it is
                // unsorted; in every other case the default header is drawn.
                if (e.Column == null) return;
                if (e.Column.FieldName != "Recording") return;

                if (e.Column.SortOrder != SortOrder.None) return;

                // The header background is painted first, then the file icon at the caption's
                // top-left corner, unscaled; Handled stops the default drawing from painting over
                // it.
                e.Painter.DrawObject(e.ObjectArgs);
                e.Graphics.DrawImageUnscaled(ControlIconList.ImageList.Images[ControlIconList.File], e.CaptionRect.Location);
                e.Handled = true;
            }
            catch (Exception ex)
            {
                // Painting errors are logged and swallowed so the header drawing never throws.
                m_logger.Error(ex);
            }
        }

        #endregion

        #region ChangeUILanguage

        private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
        {
            // InvokeRequired decides whether the captions are updated right away or queued onto
            // the control's UI thread.
            if (InvokeRequired) BeginInvoke(new ChangeUILanguageDlg(ChangeUILanguage));
            else ChangeUILanguage();
        }

        private void ChangeUILanguage()
        {
            SetMenuCaption();
            SetMenuHint();
            SetColName();
        }

        private void SetMenuCaption()
        {
            // The caption follows the button's image index, which SwitchKnownUnknown keeps in step
            // with its Down state.
            if (m_mnuProcessedUnknown.ImageIndex == m_indexUnknown)
                m_mnuProcessedUnknown.Caption = LanguageService.GetString("Common.Menu.Unknown");
            else
                m_mnuProcessedUnknown.Caption = LanguageService.GetString("Common.Menu.Known");

            m_mnuFind.Caption = LanguageService.GetString("Common.Menu.Find");
            m_mnuRemove.Caption = LanguageService.GetString("Common.Menu.Delete");
            m_mnuCopy.Caption = LanguageService.GetString("Common.Menu.Copy");
            m_mnuOpen.Caption = LanguageService.GetString("Common.Menu.Play");
            m_mnuMarkRead.Caption = LanguageService.GetString("Common.Menu.MarkAsRead");
            m_mnuMarkUnread.Caption = LanguageService.GetString("Common.Menu.MarkAsUnread");
            m_mnuComment.Caption = LanguageService.GetString("Common.Menu.Comment");
        }

        private void SetMenuHint()
        {
            m_mnuProcessedUnknown.Hint = LanguageService.GetString("Common.Menu.KnownUnknown.Hint");
            m_mnuFind.Hint = LanguageService.GetString("Common.Menu.Find.Hint");
            m_mnuIncomingOutgoing.Hint = LanguageService.GetString("Common.Menu.IncomingOutgoing.Hint");
            m_mnuOpen.Hint = LanguageService.GetString("Common.Menu.Play.Hint");
            m_mnuRemove.Hint = LanguageService.GetString("Common.Menu.Delete.Hint");
            m_mnuOpen.Hint = LanguageService.GetString("Common.Menu.Play.Hint");
            m_mnuComment.Hint = LanguageService.GetString("Common.Menu.Comment.Hint");
        }

        private void SetColName()
        {
            // The Recording column is left out; its caption stays a single space set in
            // CustomizeColumns.
            m_lvwList.Columns["Subject"].Caption = LanguageService.GetString("Common.Entity.Subject");
            m_lvwList.Columns["StartTime"].Caption = LanguageService.GetString("Common.Entity.StartTime");
            m_lvwList.Columns["EndTime"].Caption = LanguageService.GetString("Common.Entity.EndTime");
            m_lvwList.Columns["Duration"].Caption = LanguageService.GetString("Common.Entity.Duration");
        }

        #endregion

        #region Module unload

        /// <summary>
        /// Must mirror RegisterHandlers key for key, and OnPanelCreated's viewer subscription, or this
        /// control keeps receiving bus events after unload.
        /// </summary>
        protected override void DisposeModule()
        {
            // MediaPlaying is removed as well, since OnPanelCreated may have added it.
            Events.RemoveSupportedEvent("Main.PreviewPanel.Modules.ctrlPreview", "Main.PreviewPanel.EventKeys.PreviewPanelCreated", OnPanelCreated);
            Events.RemoveSupportedEvent("Recording.Viewer.Modules.ctrlRecordingViewer", "Recording.Viewer.EventKeys.MediaPlaying", OnMediaPlaying);

            ModuleInfoCollection.DefaultModule.RemoveSupportedEvent("Recording.Action.EventKeys.NewRecording", OnNewRecording);
            ModuleInfoCollection.DefaultModule.RemoveSupportedEvent("Default.EventKeys.ConnectionStatus", OnConnectionStatus);
            ModuleInfoCollection.DefaultModule.RemoveSupportedEvent("Default.EventKeys.ItemUpdated", OnItemUpdated);

            ModuleInfoCollection.DefaultModule.RemoveSupportedEvent("Recording.Action.EventKeys.RemoveRecording", OnRemoveRecordingItem);
        }

        private EventArgs OnRemoveRecordingItem(string key, object sender, EventArgs e)
        {
            // The event carries only an identifier; the list's own item is looked up by UID, and
            // unknown UIDs are ignored.
            NewRecordingEventArgs args = (NewRecordingEventArgs)e;
            NewRecordingEventArgs item = m_lvwList.FindArgs(args.UID);
            if (item == null) return null;

            // Any local copy of the binary is deleted and its path cleared before the row is
            // dropped.
            if (Disk.IsValidFile(item.BinaryFilePath))
            {
                File.Delete(item.BinaryFilePath);
                item.BinaryFilePath = null;
            }

            // The viewer is reset before the row is removed from the list, then the server-side
            // removal runs; errors from that are logged but not shown.
            Actions.PerformAction("Recording.Viewer.Modules.ctrlRecordingViewer", "Recording.Viewer.SupportedKeys.Reset", this, null);
            m_lvwList.RemoveArgs(item);
            try
            {
                List<NewRecordingEventArgs> list = new List<NewRecordingEventArgs>();
                list.Add(item);

                RemoveWorker worker = new RemoveWorker(m_lvwList);
                worker.Run(list);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to remove items!", ex);
            }

            return null;
        }

        #endregion

        #region Component Designer code

        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The static language event is detached here; bus subscriptions are removed
                // separately in DisposeModule.
                LanguageService.OnLanguageChanged -= LanguageService_OnLanguageChanged;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_mnuMarkRead = new DevExpress.XtraBars.BarButtonItem();
            this.m_barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.m_barMain = new DevExpress.XtraBars.Bar();
            this.m_mnuProcessedUnknown = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuOpen = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuCopy = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuRemove = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuComment = new DevExpress.XtraBars.BarButtonItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.m_mnuIncomingOutgoing = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuMarkUnread = new DevExpress.XtraBars.BarButtonItem();
            this.m_mnuFind = new DevExpress.XtraBars.BarButtonItem();
            this.m_progressBar = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
            this.m_toolTipController = new DevExpress.Utils.ToolTipController(this.components);
            this.m_lvwList = new PELDEBEX.Library.BaseTreeList.ctrlBaseTreeList<PELDEBEX.Client.Framework.Recording.Action.EventArgs.NewRecordingEventArgs>();
            this.m_ppuMain = new DevExpress.XtraBars.PopupMenu(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_progressBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_lvwList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ppuMain)).BeginInit();
            this.SuspendLayout();
            // 
            // m_mnuMarkRead
            // 
            this.m_mnuMarkRead.Caption = "Mark as &Read";
            this.m_mnuMarkRead.Id = 4;
            this.m_mnuMarkRead.Name = "m_mnuMarkRead";
            // 
            // m_barManager
            // 
            this.m_barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.m_barMain});
            this.m_barManager.DockControls.Add(this.barDockControlTop);
            this.m_barManager.DockControls.Add(this.barDockControlBottom);
            this.m_barManager.DockControls.Add(this.barDockControlLeft);
            this.m_barManager.DockControls.Add(this.barDockControlRight);
            this.m_barManager.Form = this;
            this.m_barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.m_mnuProcessedUnknown,
            this.m_mnuIncomingOutgoing,
            this.m_mnuOpen,
            this.m_mnuRemove,
            this.m_mnuMarkRead,
            this.m_mnuMarkUnread,
            this.m_mnuCopy,
            this.m_mnuFind,
            this.m_mnuComment});
            this.m_barManager.MaxItemId = 10;
            this.m_barManager.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.m_progressBar});
            this.m_barManager.ToolTipController = this.m_toolTipController;
            // 
            // m_barMain
            // 
            this.m_barMain.BarName = "Main";
            this.m_barMain.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
            this.m_barMain.DockCol = 0;
            this.m_barMain.DockRow = 0;
            this.m_barMain.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.m_barMain.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuProcessedUnknown, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuOpen, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuCopy, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.Standard),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuRemove, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.Standard),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_mnuComment, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.Standard)});
            this.m_barMain.OptionsBar.DisableClose = true;
            this.m_barMain.OptionsBar.DisableCustomization = true;
            this.m_barMain.OptionsBar.RotateWhenVertical = false;
            this.m_barMain.OptionsBar.UseWholeRow = true;
            this.m_barMain.Text = "Main";
            // 
            // m_mnuProcessedUnknown
            // 
            this.m_mnuProcessedUnknown.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.m_mnuProcessedUnknown.Caption = "&Known";
            this.m_mnuProcessedUnknown.Hint = "Switch view between known and unknown";
            this.m_mnuProcessedUnknown.Id = 0;
            this.m_mnuProcessedUnknown.Name = "m_mnuProcessedUnknown";
            // 
            // m_mnuOpen
            // 
            this.m_mnuOpen.Caption = "&Play";
            this.m_mnuOpen.Hint = "Play";
            this.m_mnuOpen.Id = 2;
            this.m_mnuOpen.Name = "m_mnuOpen";
            // 
            // m_mnuCopy
            // 
            this.m_mnuCopy.Caption = "&Copy";
            this.m_mnuCopy.Id = 6;
            this.m_mnuCopy.Name = "m_mnuCopy";
            // 
            // m_mnuRemove
            // 
            this.m_mnuRemove.Caption = "&Delete";
            this.m_mnuRemove.Hint = "Delete";
            this.m_mnuRemove.Id = 3;
            this.m_mnuRemove.Name = "m_mnuRemove";
            // 
            // m_mnuComment
            // 
            this.m_mnuComment.Caption = "C&omment";
            this.m_mnuComment.Id = 9;
            this.m_mnuComment.Name = "m_mnuComment";
            // 
            // m_mnuIncomingOutgoing
            // 
            this.m_mnuIncomingOutgoing.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.m_mnuIncomingOutgoing.Caption = "&Incoming";
            this.m_mnuIncomingOutgoing.Hint = "Switch view between incoming and outgoing";
            this.m_mnuIncomingOutgoing.Id = 1;
            this.m_mnuIncomingOutgoing.Name = "m_mnuIncomingOutgoing";
            // 
            // m_mnuMarkUnread
            // 
            this.m_mnuMarkUnread.Caption = "Mark as &Unread";
            this.m_mnuMarkUnread.Id = 5;
            this.m_mnuMarkUnread.Name = "m_mnuMarkUnread";
            // 
            // m_mnuFind
            // 
            this.m_mnuFind.Caption = "&Find";
            this.m_mnuFind.Hint = "Find associated entity";
            this.m_mnuFind.Id = 8;
            this.m_mnuFind.Name = "m_mnuFind";
            // 
            // m_progressBar
            // 
            this.m_progressBar.Name = "m_progressBar";
            // 
            // m_lvwList
            // 
            this.m_lvwList.Appearance.Empty.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(246)))), ((int)(((byte)(255)))));
            this.m_lvwList.Appearance.Empty.Options.UseBackColor = true;
            this.m_lvwList.Appearance.EvenRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(246)))), ((int)(((byte)(255)))));
            this.m_lvwList.Appearance.EvenRow.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(246)))), ((int)(((byte)(255)))));
            this.m_lvwList.Appearance.EvenRow.ForeColor = System.Drawing.Color.Black;
            this.m_lvwList.Appearance.EvenRow.Options.UseBackColor = true;
            this.m_lvwList.Appearance.EvenRow.Options.UseBorderColor = true;
            this.m_lvwList.Appearance.EvenRow.Options.UseForeColor = true;
            this.m_lvwList.Appearance.FocusedCell.BackColor = System.Drawing.Color.White;
            this.m_lvwList.Appearance.FocusedCell.ForeColor = System.Drawing.Color.Black;
            this.m_lvwList.Appearance.FocusedCell.Options.UseBackColor = true;
            this.m_lvwList.Appearance.FocusedCell.Options.UseForeColor = true;
            this.m_lvwList.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(109)))), ((int)(((byte)(189)))));
            this.m_lvwList.Appearance.FocusedRow.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(139)))), ((int)(((byte)(206)))));
            this.m_lvwList.Appearance.FocusedRow.ForeColor = System.Drawing.Color.White;
            this.m_lvwList.Appearance.FocusedRow.Options.UseBackColor = true;
            this.m_lvwList.Appearance.FocusedRow.Options.UseBorderColor = true;
            this.m_lvwList.Appearance.FocusedRow.Options.UseForeColor = true;
            this.m_lvwList.Appearance.FooterPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(104)))), ((int)(((byte)(184)))), ((int)(((byte)(251)))));
            this.m_lvwList.Appearance.FooterPanel.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(104)))), ((int)(((byte)(184)))), ((int)(((byte)(251)))));
            this.m_lvwList.Appearance.FooterPanel.ForeColor = System.Drawing.Color.Black;
            this.m_lvwList.Appearance.FooterPanel.Options.UseBackColor = true;
            this.m_lvwList.Appearance.FooterPanel.Options.UseBorderColor = true;
            this.m_lvwList.Appearance.FooterPanel.Options.UseForeColor = true;
            this.m_lvwList.Appearance.GroupButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(104)))), ((int)(((byte)(184)))), ((int)(((byte)(251)))));
            this.m_lvwList.Appearance.GroupButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(104)))), ((int)(((byte)(184)))), ((int)(((byte)(251)))));
            this.m_lvwList.Appearance.GroupButton.Options.UseBackColor = true;
            this.m_lvwList.Appearance.GroupButton.Options.UseBorderColor = true;
            this.m_lvwList.Appearance.GroupFooter.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(170)))), ((int)(((byte)(216)))), ((int)(((byte)(254)))));
            this.m_lvwList.Appearance.GroupFooter.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(170)))), ((int)(((byte)(216)))), ((int)(((byte)(254)))));
            this.m_lvwList.Appearance.GroupFooter.ForeColor = System.Drawing.Color.Black;
            this.m_lvwList.Appearance.GroupFooter.Options.UseBackColor = true;
            this.m_lvwList.Appearance.GroupFooter.Options.UseBorderColor = true;
            this.m_lvwList.Appearance.GroupFooter.Options.UseForeColor = true;
            this.m_lvwList.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(170)))), ((int)(((byte)(225)))));
            this.m_lvwList.Appearance.HideSelectionRow.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(155)))), ((int)(((byte)(215)))));
            this.m_lvwList.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(246)))), ((int)(((byte)(255)))));
            this.m_lvwList.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.m_lvwList.Appearance.HideSelectionRow.Options.UseBorderColor = true;
            this.m_lvwList.Appearance.HideSelectionRow.Options.UseForeColor = true;
            this.m_lvwList.Appearance.HorzLine.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(104)))), ((int)(((byte)(184)))), ((int)(((byte)(251)))));
            this.m_lvwList.Appearance.HorzLine.Options.UseBackColor = true;
            this.m_lvwList.Appearance.OddRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(251)))), ((int)(((byte)(255)))));
            this.m_lvwList.Appearance.OddRow.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(251)))), ((int)(((byte)(255)))));
            this.m_lvwList.Appearance.OddRow.ForeColor = System.Drawing.Color.Black;
            this.m_lvwList.Appearance.OddRow.Options.UseBackColor = true;
            this.m_lvwList.Appearance.OddRow.Options.UseBorderColor = true;
            this.m_lvwList.Appearance.OddRow.Options.UseForeColor = true;
            this.m_lvwList.Appearance.Preview.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(155)))), ((int)(((byte)(215)))));
            this.m_lvwList.Appearance.Preview.Options.UseForeColor = true;
            this.m_lvwList.Appearance.Row.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(251)))), ((int)(((byte)(255)))));
            this.m_lvwList.Appearance.Row.ForeColor = System.Drawing.Color.Black;
            this.m_lvwList.Appearance.Row.Options.UseBackColor = true;
            this.m_lvwList.Appearance.Row.Options.UseForeColor = true;
            this.m_lvwList.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(155)))), ((int)(((byte)(215)))));
            this.m_lvwList.Appearance.SelectedRow.ForeColor = System.Drawing.Color.White;
            this.m_lvwList.Appearance.SelectedRow.Options.UseBackColor = true;
            this.m_lvwList.Appearance.SelectedRow.Options.UseForeColor = true;
            this.m_lvwList.Appearance.TreeLine.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(133)))), ((int)(((byte)(195)))));
            this.m_lvwList.Appearance.TreeLine.Options.UseBackColor = true;
            this.m_lvwList.Appearance.VertLine.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(104)))), ((int)(((byte)(184)))), ((int)(((byte)(251)))));
            this.m_lvwList.Appearance.VertLine.Options.UseBackColor = true;
            this.m_lvwList.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_lvwList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_lvwList.EnableKeyEvents = false;
            this.m_lvwList.EnableHighlight = false;
            this.m_lvwList.IfLoading = false;
            this.m_lvwList.Location = new System.Drawing.Point(0, 0);
            this.m_lvwList.Name = "m_lvwList";
            this.m_lvwList.OptionsBehavior.AutoMoveRowFocus = true;
            this.m_lvwList.OptionsBehavior.Editable = false;
            this.m_lvwList.OptionsBehavior.MoveOnEdit = false;
            this.m_lvwList.OptionsBehavior.ResizeNodes = false;
            this.m_lvwList.OptionsMenu.EnableColumnMenu = false;
            this.m_lvwList.OptionsMenu.EnableFooterMenu = false;
            this.m_lvwList.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.m_lvwList.OptionsSelection.MultiSelect = true;
            this.m_lvwList.OptionsView.AutoCalcPreviewLineCount = true;
            this.m_lvwList.OptionsView.EnableAppearanceEvenRow = true;
            this.m_lvwList.OptionsView.EnableAppearanceOddRow = true;
            this.m_lvwList.OptionsView.ShowButtons = false;
            this.m_lvwList.OptionsView.ShowFocusedFrame = false;
            this.m_lvwList.OptionsView.ShowIndicator = false;
            this.m_lvwList.OptionsView.ShowPreview = true;
            this.m_lvwList.OptionsView.ShowRoot = false;
            this.m_lvwList.OptionsView.ShowVertLines = false;
            this.m_lvwList.ShowButtonMode = DevExpress.XtraTreeList.ShowButtonModeEnum.ShowForFocusedRow;
            this.m_lvwList.Size = new System.Drawing.Size(488, 256);
            this.m_lvwList.TabIndex = 9;
            // 
            // m_ppuMain
            // 
            this.m_ppuMain.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuOpen),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuCopy),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuRemove),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuFind, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuMarkRead, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuMarkUnread),
            new DevExpress.XtraBars.LinkPersistInfo(this.m_mnuComment, true)});
            this.m_ppuMain.Manager = this.m_barManager;
            this.m_ppuMain.Name = "m_ppuMain";
            // 
            // ctrlRecordingLog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_lvwList);
            this.Controls.Add(this.barDockControlTop);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Name = "ctrlRecordingLog";
            this.Size = new System.Drawing.Size(488, 256);
            ((System.ComponentModel.ISupportInitialize)(this.m_barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_progressBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_lvwList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ppuMain)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private BarButtonItem m_mnuMarkRead;
        private BarManager m_barManager;
        private Bar m_barMain;
        /// <summary>
        /// Check button whose Down state drives IsKnown, the visible row set, and its own caption
        /// and image.
        /// </summary>
        private BarButtonItem m_mnuProcessedUnknown;
        private BarButtonItem m_mnuOpen;
        private BarButtonItem m_mnuCopy;
        private BarButtonItem m_mnuRemove;
        private BarButtonItem m_mnuComment;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        /// <summary>
        /// Check button read only through Direction, by Find; it has no click handler of its own.
        /// </summary>
        private BarButtonItem m_mnuIncomingOutgoing;
        private BarButtonItem m_mnuMarkUnread;
        private BarButtonItem m_mnuFind;
        private DevExpress.XtraEditors.Repository.RepositoryItemProgressBar m_progressBar;
        private DevExpress.Utils.ToolTipController m_toolTipController;
        /// <summary>
        /// Generic tree list whose rows are NewRecordingEventArgs objects; FindArgs, SelectionArgs
        /// and FocusedArgs map nodes back to those objects.
        /// </summary>
        private ctrlBaseTreeList<NewRecordingEventArgs> m_lvwList;
        private PopupMenu m_ppuMain;
    }
}
