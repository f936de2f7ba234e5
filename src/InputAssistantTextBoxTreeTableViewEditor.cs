using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using PELTELOR.ElreVia;
using PELTELOR.ElreVia.Commands;
using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Engine;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Target;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.IECTextEditor;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Utilities;

using Microsoft.Win32;

namespace PELTELOR.ElreVia.RecipeManEditor
{
  /// <summary>
  ///  ITreeTableViewEditor2 for a <see cref="System.Windows.Forms.TextBox"/> with input assistant to insert variables
  /// </summary>
  public class InputAssistantTextBoxTreeTableViewEditor : ITreeTableViewEditor2, IInputAssistantTarget
  {
    /// <summary>
    /// Construct an instance with the specified parameters
    /// </summary>
    /// <param name="nProjectHandle">the project handle to which the tree table view with this editor belongs</param>
    /// <param name="objectGuid">the object guid to which the tree table view with this editor belongs</param>
    /// <param name="bAllowConstants">indicates if constants are allowed by the editor</param>
    public InputAssistantTextBoxTreeTableViewEditor(int nProjectHandle, Guid objectGuid, bool bAllowConstants)
    {
      m_ProjectHandle = nProjectHandle;
      m_gdObject = objectGuid;
      m_bAllowConstants = bAllowConstants;
    }
    public Control BeginEdit(TreeTableViewNode node, int nColumnIndex, char cImmediate, ref bool bEditComplete)
    {
      if (node == null)
        throw new ArgumentNullException("node");

      // The node must be attached to a view, because bounds, columns, font and colors are read
      // from it.
      TreeTableView view = node.View;
      if (view == null)
        throw new ArgumentException("The node is not associated with a view.");

      // Preselect node to put container into structured view
      if (view.GetModelNode(node) is BaseRecipeDefinitionNode)
      {
        // Strips the last segment from the node's variable path so that autocompletion starts from
        // the parent structure. For example, "a.b.c" becomes "a.b". A path that is null or has no
        // dot becomes empty, which later selects the general list.
        BaseRecipeDefinitionNode recNode = (BaseRecipeDefinitionNode)view.GetModelNode(node);
        m_strVarInStructuredView = recNode.VariablePathToNode;
        if (m_strVarInStructuredView != null && m_strVarInStructuredView.Contains("."))
        {
          m_strVarInStructuredView = m_strVarInStructuredView.Remove(m_strVarInStructuredView.LastIndexOf("."));
        }
        else
        {
          m_strVarInStructuredView = String.Empty;
        }
      }
      
      // get the string
      object value = node.CellValues[nColumnIndex];

      // determine new cell text alignment
      HorizontalAlignment align = view.Columns[nColumnIndex].TextAlign;

      // create a new control
      Panel panel = new Panel();
      panel.Bounds = node.GetBounds(nColumnIndex, CellBoundsPortion.ContentArea);
      // Focus given to the panel by the view is forwarded to the inner editor.
      panel.GotFocus += OnPanelGotFocus;

      Button button = new Button();
      button.FlatStyle = FlatStyle.Standard;
      button.Text = "...";
      // The button is 24 px wide, as tall as the cell, and pinned to the panel's right edge.
      button.Size = new Size(24, panel.Bounds.Height);
      button.Location = new Point(panel.Bounds.Width - button.Size.Width, 0);
      button.Font = view.Font;
      button.Click += OnButtonClick;

      ISingleLineIECTextEditor editor = APEnvironment.CreateSingleLineIECTextEditor();
      // The picker, autocompletion and GetInputAssistantCategories all build their categories with
      // the same constants flag, so they apply the same filter.
      editor.InputAssistantCategories = CommonInputAssistantCategories.InputAssistantCategories(m_bAllowConstants);
      editor.BackColor = view.BackColor;
      // The editor's width depends on button.Bounds, so the button must be sized first. For
      // example, a 120 px cell gives a 96 px editor and a button at x = 96.
      editor.Bounds = new Rectangle(0, 0, panel.Bounds.Width - button.Bounds.Width, panel.Bounds.Height);
      editor.Font = view.Font;
      editor.ForeColor = view.ForeColor;
      // A typed character that started the edit replaces the cell text. '\0' means the edit did
      // not start by typing, so the current value is shown, or empty for null.
      editor.Text = cImmediate != '\0' ? cImmediate.ToString() : (value != null ? value.ToString() : String.Empty);
      editor.SetIntelliSenseItemsCallback(EditorIntelliSenseItemsCallback);

      // Existing text is fully selected so that typing overwrites it. After an immediate
      // character, the caret goes behind it so the next keystrokes append.
      if (cImmediate == '\0')
        editor.SelectAll();
      else
        editor.Select(1, 0);

      // Both the panel and the button carry the editor in Tag. AcceptEdit, the position methods
      // and the event handlers find it only through Tag.
      panel.Tag = editor;
      button.Tag = editor;

      panel.Controls.Add(editor.Control);
      panel.Controls.Add(button);
      return panel;
    }

    public virtual object AcceptEdit(TreeTableViewNode node, Control control)
    {
      ISingleLineIECTextEditor editor = control.Tag as ISingleLineIECTextEditor;
      // Gives null for a control that does not carry an editor in Tag.
      return editor != null ? editor.Text : null;
    }

    public virtual bool OneClickEdit(TreeTableViewNode node, int nColumnIndex)
    {
      // Editing never starts on a single click.
      return false;
    }

    public void SetPositionOffset(long lPositionOffset, Control control)
    {
      ISingleLineIECTextEditor edit = control.Tag as ISingleLineIECTextEditor;

      int nPosition = 0;
      int nLength = 0;
      // Unpacks the value built by CombinePosition in GetPositionOffset. The two must stay
      // symmetric.
      ControlPositionHelper.SplitPosition(lPositionOffset, out nPosition, out nLength);

      if (edit != null)
        edit.Select(nPosition, nLength);
    }

    public long GetPositionOffset(Control control)
    {
      ISingleLineIECTextEditor edit = control.Tag as ISingleLineIECTextEditor;

      int nPosition = 0;
      int nLength = 0;
      if (edit != null)
      {
        nPosition = edit.SelectionStart;
        nLength = edit.SelectionLength;
      }

      return ControlPositionHelper.CombinePosition(nPosition, nLength);
    }

    private void OnPanelGotFocus(object sender, EventArgs e)
    {
      ISingleLineIECTextEditor edit = ((Control)sender).Tag as ISingleLineIECTextEditor;
      if (edit != null)
        edit.Control.Focus();
    }

    private void OnButtonClick(object sender, EventArgs e)
    {
      ISingleLineIECTextEditor edit = ((Control)sender).Tag as ISingleLineIECTextEditor;
      if (edit == null)
        return;

      // Without a primary project the button does nothing.
      if (APEnvironment.Engine.Projects.PrimaryProject == null)
        return;

      IInputAssistantService ias = APEnvironment.CreateInputAssistantService();
      Debug.Assert(ias != null);

      string stResult = ias.Invoke(CommonInputAssistantCategories.InputAssistantCategories(m_bAllowConstants), null, null, null, null, null,
        m_ProjectHandle, m_gdObject, (Control)sender);

      // A null result leaves the text unchanged.
      if (stResult != null)
        edit.Text = stResult;

      // Focus returns to the editor so editing can continue after the picker closes.
      edit.Control.Focus();
    }

    /// <summary>
    /// Callback to help the editor create intellisense items
    /// </summary>
    private void EditorIntelliSenseItemsCallback(
      string stAccessPath,
      out Icon[] icons,
      out string[] texts,
      out string[] descriptions,
      out bool bIncludeKeywordsIfAppropriate)
    {
      // For Structured Byte Mapping, fill top intellisense list by using the variablepath to the node,
      // Extended Selection is done from the Input Assistant filled top list by indented selection
      if (String.IsNullOrEmpty(stAccessPath))
      {
        // An empty access path means the user has not typed a qualifier yet. In that case the
        // parent path taken in BeginEdit is used, so the top list shows that structure's members.
        // If the parent path is also empty, the helper falls back to the general list.
        stAccessPath = m_strVarInStructuredView;
      }
      InputAssistantUtilities.GeneralIntellisenseCallbackHelper(stAccessPath, out icons, out texts, out descriptions, out bIncludeKeywordsIfAppropriate, m_ProjectHandle, m_gdObject, m_bAllowConstants);
    }
    #region IInputAssistantTarget interface
      public IInputAssistantArgumentsFormatter FunctionBlockArgumentsFormatter
      {
        get { return null; }
      }

      public IInputAssistantCategory[] GetInputAssistantCategories()
      {
        return CommonInputAssistantCategories.InputAssistantCategories(m_bAllowConstants);
      }

      public void InputAssistantCompleted(string stText)
      {
      }

      public IInputAssistantArgumentsFormatter ActionArgumentsFormatter
      {
        get { return null; }
      }

      public IInputAssistantArgumentsFormatter ProgramArgumentsFormatter
      {
        get { return null; }
      }

      public bool IsEnabled
      {
        get { return true; }
      }

      public IInputAssistantArgumentsFormatter MethodArgumentsFormatter
      {
        get { return null; }
      }

      public IInputAssistantArgumentsFormatter FunctionArgumentsFormatter
      {
        get { return null; }
      }
    #endregion
    #region private members
    /// <summary>
    /// Object guid of the tree table view with this editor
    /// </summary>
    private Guid m_gdObject;

    /// <summary>
    /// Project handle of the tree table view with this editor
    /// </summary>
    private int m_ProjectHandle;

    /// <summary>
    /// indicates if constants shall be allowed 
    /// </summary>
    private bool m_bAllowConstants;
    /// <summary>
    /// Variable path of node to put recipe container into structured view
    /// </summary>
    private string m_strVarInStructuredView;

    #endregion
  }

  /// <summary>
  /// Abstract base class for helper classes. 
  /// </summary>
  internal abstract class CommonInputAssistantCategories
  {
    /// <summary>
    /// A new CallbackHelper and a one-element array holding only the variables category are created
    /// on each call.
    /// </summary>
    public static IInputAssistantCategory[] InputAssistantCategories(bool bAllowConstants)
    {
      IInputAssistantCategory[] ias = new IInputAssistantCategory[1];
      CallbackHelper cbHelper = new CallbackHelper(bAllowConstants);

      IVariablesInputAssistantCategory ic = APEnvironment.CreateVariablesInputAssistantCategory();
      ic.CallbackVariable = cbHelper.OnVariableInputAssistantCallback;
      ic.CallbackSignature = cbHelper.OnSignatureInputAssistantCallback;
      ic.SetFlag(CategoryFlags.ShowVariableIcons, true);
      ias[0] = ic;

      return ias;
    }

    /// <summary>
    /// Helper class that implements the callback methods for accepting variables and 
    /// signatures in the category.
    /// <para>
    /// This implementation does not accept interfaces, disabled or static variables,
    /// properties, or constants unless they are allowed.
    /// </para>
    /// </summary>
    private class CallbackHelper
    {
      private bool m_bAllowConstants;

      public CallbackHelper(bool bAllowConstants)
      {
        m_bAllowConstants = bAllowConstants;
      }

      /// <summary>
      /// Check if this callback accepts the specified signature
      /// </summary>
      /// <returns>true if the signature is to be accepted; false otherwise</returns>
      /// <remarks>
      /// The signature will be added to the category if it accepts it. 
      /// </remarks>
      public bool OnSignatureInputAssistantCallback(
        IPreCompileContext pcc,
        ISignature signature,
        ISignature signTopLevel,
        ISignature signCurrent)
      {
        // Interfaces are rejected; every other signature is accepted.
        if (signature.GetFlag(SignatureFlag.Interface))
          return false;
        return true;
      }

      /// <summary>
      /// Check if this callback accepts the specified variable
      /// </summary>
      /// <returns>true if the variable is to be accepted; false otherwise</returns>
      /// <remarks>
      /// The variable will be added to the category if it accepts it. 
      /// </remarks>
      public bool OnVariableInputAssistantCallback(
        IPreCompileContext pcc,
        ISignature signature,
        IVariable variable,
        ISignature signTopLevel,
        ISignature signCurrent)
      { 
       // Disabled, static and property variables are always rejected. Constants are rejected only
       // when they are not allowed.
       if (variable.GetFlag(VarFlag.Disabled) || variable.GetFlag(VarFlag.Static))
          return false;

        if (variable.HasAttribute(CompileAttributes.ATTRIBUTE_PROPERTY))
          return false;

        if ( !m_bAllowConstants && variable.GetFlag(VarFlag.Constant))
          return false;

        return true;
      }
    }
  }
  /// <summary>
  /// Class for IntelliSense customization
  /// </summary>
  internal abstract class InputAssistantUtilities
	{
		#region internal implementations
    /// <summary>
    /// Wrapper for <see cref="PELTELOR.ElreVia.Core.LanguageModel.IIdentifierInfo"/>
    /// </summary>
    private class IdentifierInfoIntellisenseItem : IIntellisenseItem
    {
      private IIdentifierInfo _identInfo;
      public IdentifierInfoIntellisenseItem(IIdentifierInfo ident)
      {
        if (ident == null)
          throw new ArgumentNullException("ident");
        _identInfo = ident;
      }
      #region IIntellisenseItem interface implementation
      public string Name
      {
        get { return _identInfo.Name; }
      }

      public string Description
      {
        // A missing comment is shown as an empty string.
        get { return _identInfo.Comment == null ? String.Empty : _identInfo.Comment; }
      }

      public Icon Icon
      {
        get { return IconHelper.GetIcon(_identInfo); }
      }
      #endregion
    }
    /// <summary>
    /// Wrapper for <see cref="ElreVia.InputAssistant.IInputAssistantItem"/>
    /// </summary>
    private class InputAssistantItemIntellisenseItem : IIntellisenseItem
    {
      private IInputAssistantItem2 _item;
      public InputAssistantItemIntellisenseItem(IInputAssistantItem2 item)
      {
        if (item == null)
          throw new ArgumentNullException("item");
        _item = item;
      }
      #region IIntellisenseItem interface implementation
      public string Name
      {
        get { return _item.Name; }
      }

      public string Description
      {
        get { return _item.Comment == null ? String.Empty : _item.Comment; }
      }

      public Icon Icon
      {
        get { return _item.Icon; }
      }
      #endregion
    }
    /// <summary>
    /// Abstraction of an Input Assistant item for the Intellisense
    /// </summary>
    private interface IIntellisenseItem
    {
      /// <summary>
      /// Item name
      /// </summary>
      string Name { get; }
      /// <summary>
      /// Item description
      /// </summary>
      string Description { get; }
      /// <summary>
      /// Item icon
      /// </summary>
      Icon Icon { get; }
    }
		#endregion
    /// <summary>
    /// Supply variable names for editor intellisense based on struct variable path variableName.StructName.(potentially more layers)
    /// </summary>
    public static void GeneralIntellisenseCallbackHelper(
      string stAccessPath,
      out Icon[] icons,
      out string[] texts,
      out string[] descriptions,
      out bool bIncludeKeywordsIfAppropriate,
      int nProjectHandle, 
      Guid gdObject,
      bool bAllowConstants
      )
      {
        // The out parameters are assigned first, as C# requires. Keywords are never included.
        icons = null;
        texts = null;
        descriptions = null;
        bIncludeKeywordsIfAppropriate = false;
        List<IIntellisenseItem> list = null;
        // A path that is whitespace only counts as empty and yields every item the category filter
        // accepts. Any other path lists the subelements it resolves to within object gdObject.
        if (stAccessPath == null || stAccessPath.Trim().Length == 0)
        {
          IIntelliSenseBuilder isb = APEnvironment.CreateIntelliSenseBuilder();
          isb.Categories = CommonInputAssistantCategories.InputAssistantCategories(bAllowConstants);
          list = BuildIntellisensItems(isb.GetItems(String.Empty, nProjectHandle, gdObject));
        }
        else
        {
        // determine if the expression is immediately qualified by a variable and return 
        // verbous output if existing
          bool bVerbose;
          list = BuildIntellisensItems(
            APEnvironment.LanguageModelMgr.GetPrecompileContext(Guid.Empty).FindSubelements(gdObject, stAccessPath,
            FindSubelementsFlags.AddTypes | FindSubelementsFlags.AllowProcessing, out bVerbose));
        } 
        Debug.Assert(list != null);

        // These are parallel arrays: index i in icons, texts and descriptions refers to the same
        // item.
        icons = new Icon[list.Count];
        texts = new string[list.Count];
        descriptions = new string[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
          icons[i] = list[i].Icon;
          texts[i] = list[i].Name;
          descriptions[i] = list[i].Description;
        }
      }
    /// <summary>
    /// Create a list <see cref="IIntellisenseItem"/> from an array of <see cref="IIdentifierInfo"/>
    /// </summary>
    private static List<IIntellisenseItem> BuildIntellisensItems(IIdentifierInfo[] iis)
    {
      // A null input gives an empty list, so callers get zero-length arrays rather than null.
      if (iis == null)
        return new List<IIntellisenseItem>();
      List<IIntellisenseItem> result = new List<IIntellisenseItem>(iis.Length);
      foreach (IIdentifierInfo ii in iis)
        result.Add(new IdentifierInfoIntellisenseItem(ii));
      return result;
    }
    /// <summary>
    /// Create a list <see cref="IIntellisenseItem"/> from an array of <see cref="IInputAssistantItem"/>
    /// </summary>
    private static List<IIntellisenseItem> BuildIntellisensItems(IInputAssistantItem[] ias)
    {
      if (ias == null)
        return new List<IIntellisenseItem>();
      List<IIntellisenseItem> result = new List<IIntellisenseItem>(ias.Length);
      // Every item must implement IInputAssistantItem2. foreach casts each element and throws
      // InvalidCastException otherwise.
      foreach (IInputAssistantItem2 ia in ias)
        result.Add(new InputAssistantItemIntellisenseItem(ia));
      return result;
    }
  }
}
