/*
 * Watches online logins and clears recipe messages, and defines the message and category types
 * those messages use. The constructor records the single allowed instance; the login handler is
 * attached only later, in OnAllSystemInstancesAvailable. After each application login, if
 * Utilities.FindRecipeManager returns a non-empty guid for the logged-in object, every message in
 * RecipeMessageCategory.Singleton is cleared, not only those of that object.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using PELTELOR.ElreVia;
using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Engine;
using PELTELOR.ElreVia.Core.FileSystem;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Utilities.FileSystem;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Views;

namespace PELTELOR.ElreVia.RecipeManEditor
{
  [TypeGuid("{C7F424EC-72C6-417C-BCB0-2F9D9F8B78B0}")]
  [SystemInterface("PELTELOR.ElreVia.VisualEditor" + "." + "RecipeMessageWatcher")]
  public class RecipeMessageWatcher : ISystemInstanceRequiresInitialization
  {
    #region ISystemInstanceRequiresInitialization Members

    public void OnAllSystemInstancesAvailable()
    {
      // Each call adds another subscription, so calling this more than once would run the handler
      // several times per login.
      APEnvironment.OnlineMgr.AfterApplicationLogin += new AfterApplicationLoginEventHandler(OnAfterApplicationLogin);
    }

    #endregion

    #region construction

    public RecipeMessageWatcher()
    {
      // s_singleton is never reset, so any later construction in the same process throws, even
      // after the first instance is gone.
      if (s_singleton != null)
        throw new InvalidOperationException("Only one instance of RecipeMessageWatcher allowed");

      s_singleton = this;
    }

    #endregion
    private void OnAfterApplicationLogin(object sender, OnlineEventArgs e)
    {
      try
      {
        // Any exception here, such as one from a null primary project, is caught by the empty
        // catch and does not reach the event source.
        if (Utilities.FindRecipeManager(APEnvironment.Engine.Projects.PrimaryProject.Handle, e.GuidObject) != Guid.Empty)
        {
          APEnvironment.MessageStorage.ClearMessages(RecipeMessageCategory.Singleton);
        }
      }
      catch { }
    }
    #region private members
    
    private static RecipeMessageWatcher s_singleton;

    #endregion
  }

  class RecipeMessage : MessageStorageMessage, IMessage
  {
    /// <summary>
    /// Uses the primary project handle, Guid.Empty and Severity.Text, so such a message belongs to
    /// no object.
    /// </summary>
    public RecipeMessage(string stText)
      : base(ProjectHandleIntern, Guid.Empty, stText, (int)Severity.Text, 0, 0, 0)
    {
    }

    public RecipeMessage(Severity sev, string stText)
      : base(ProjectHandleIntern, Guid.Empty, stText, (int)sev, 0, 0, 0)
    {
    }

    public RecipeMessage(Severity sev, string stText, Guid objGuid)
      : base(ProjectHandleIntern, objGuid, stText, (int)sev, 0, 0, 0)
    {
    }

    public RecipeMessage(Severity sev, string stText, Guid objGuid, int nProjectHandle)
      : base(nProjectHandle, objGuid, stText, (int)sev, 0, 0, 0)
    {
    }

    /// <summary>
    /// Only this constructor passes a position to the base; all the others pass 0 in that slot.
    /// </summary>
    public RecipeMessage(Severity sev, string stText, Guid objGuid, int nProjectHandle, long lPosition)
      : base(nProjectHandle, objGuid, stText, (int)sev, 0, lPosition, 0)
    {
    }

    /// <summary>
    /// Hides the inherited severity and casts the stored SeverityInt back to the Severity enum.
    /// </summary>
    public new Severity Severity
    {
      get
      {
        return (Severity)base.SeverityInt;
      }
    }

    /// <summary>
    /// Yields -1 when the engine, its project list or the primary project is null; otherwise the
    /// primary project's handle.
    /// </summary>
    static int ProjectHandleIntern
    {
      get
      {
        if (APEnvironment.Engine != null
          && APEnvironment.Engine.Projects != null && APEnvironment.Engine.Projects.PrimaryProject != null)
        {
          return APEnvironment.Engine.Projects.PrimaryProject.Handle;
        }
        return -1;
      }
    }


    #region IMessage Members

    /// <summary>
    /// These explicit IMessage members only forward the base class values.
    /// </summary>
    int IMessage.ProjectHandle
    {
      get { return base.ProjectHandle; }
    }

    System.Guid IMessage.ObjectGuid
    {
      get { return base.ObjectGuid; }
    }

    long IMessage.Position
    {
      get { return base.Position; }
    }

    short IMessage.PositionOffset
    {
      get { return base.PositionOffset; }
    }

    short IMessage.Length
    {
      get { return base.Length; }
    }

    string IMessage.Text
    {
      get { return base.Text; }
    }

    #endregion
  }

  [TypeGuid("{0FC9339B-5796-42DD-A6D5-DD19B1D88A20}")]
  public class RecipeMessageCategory : IMessageCategory
  {
    /// <summary>
    /// Shared instance passed to ClearMessages, so it is the category the watcher empties.
    /// </summary>
    public static readonly IMessageCategory Singleton = new RecipeMessageCategory();

    #region IMessageCategory Members

    public Icon Icon
    {
      get { return null; }
    }

    public string Text
    {
      get
      {
        return Strings.RecipeManager_Name;
      }
    }

    #endregion
  }
}
