// Stand-in of the ElreVia IDE: reading and writing recipes on the simulated controller.
using System;
using System.Collections.Generic;
using System.Globalization;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.RecipeManObject
{
	/// <summary>
	/// Reads and writes the variables of a definition on the simulated controller, for the application the
	/// definition belongs to. A read or write touches no value unless every variable can be read or written.
	/// </summary>
	class RecipeOnlineAccess : IRecipeDefinitionOnlineAccess
	{
		readonly RecipeObjectAccess _access;
		readonly Guid _applicationGuid;
		readonly List<RecipeOnlineVariable> _onlineVariables = new List<RecipeOnlineVariable>();

		public RecipeOnlineAccess(RecipeDefinitionObject definition)
		{
			_access = new RecipeObjectAccess(definition);
			_applicationGuid = _access.ApplicationGuid;
		}

		public IRecipeOnlineVariable GetOnlineVariable(int nVariableId)
		{
			RecipeDefinitionObject definition = _access.Read(null);
			IRecipeVariable3 variable = definition.VariableList.GetVariableById(nVariableId);
			if (variable == null)
			{
				definition = _access.Created;
				variable = definition.VariableList.GetVariableById(nVariableId);
			}
			if (variable == null)
				return null;
			RecipeExpression expression = new RecipeExpression(variable.VariableName, RecipeTypes.ResolveType(definition, variable.VariableName));
			RecipeOnlineVariable onlineVariable = new RecipeOnlineVariable(_applicationGuid, expression);
			_onlineVariables.Add(onlineVariable);
			return onlineVariable;
		}

		public void ReadToRecipe(string stRecipe, int nTimeoutMs, IRecipeDefinitionEditor optEditor)
		{
			RecipeDefinitionObject definition = _access.Read(optEditor);
			Recipe recipe = _access.FindRecipe(definition, stRecipe);
			CheckAccessible(definition);
			Dictionary<int, string> values = new Dictionary<int, string>();
			foreach (RecipeVariable variable in definition.VariableList)
				values[variable.Id] = SimulatedController.Instance.Read(_applicationGuid, variable.VariableName);
			if (optEditor != null)
			{
				optEditor.AssignRecipeValues(recipe.Id, values);
				return;
			}
			_access.Modify(modified =>
			{
				Recipe target = _access.FindRecipe(modified, stRecipe);
				foreach (KeyValuePair<int, string> pair in values)
					target.Values[modified.VariableList.GetIndexById(pair.Key)].Value = pair.Value;
			});
		}

		/// <summary>
		/// Writes every non-empty value of the recipe, limited to the variable's min and max when the write
		/// type says so. With auto-save, the controller then keeps the recipe as a file of its file system.
		/// With bShowError a failure is shown here and ends the command quietly; else it is thrown.
		/// </summary>
		public void WriteRecipe(string stRecipe, int nTimeoutMs, bool bShowError)
		{
			try
			{
				Write(stRecipe, nTimeoutMs);
			}
			catch (Exception e) when (bShowError && !(e is RecipeOperationCanceledException))
			{
				MessageService.Instance.Error(e.Message);
				throw new RecipeOperationCanceledException(e.Message);
			}
		}

		void Write(string stRecipe, int nTimeoutMs)
		{
			RecipeDefinitionObject definition = _access.Read(null);
			Recipe recipe = _access.FindRecipe(definition, stRecipe);
			IRecipeManagerStorageSettings settings = _access.StorageSettings;
			IRecipeManagerStorageSettings4 settings4 = settings as IRecipeManagerStorageSettings4;
			bool bLimit = settings4 == null || settings4.WriteType == RecipeManagerWriteType.LimitVariables;
			CheckAccessible(definition);
			for (int i = 0; i < definition.VariableList.Count; i++)
			{
				RecipeVariable variable = (RecipeVariable)definition.VariableList[i];
				string stValue = recipe.Values[i].Value;
				if (stValue.Length == 0)
					continue;
				if (bLimit && variable.Boundaries != null)
					stValue = Limit(stValue, variable.Boundaries);
				SimulatedController.Instance.Write(_applicationGuid, variable.VariableName, stValue);
			}

			IRecipeManObject3 manager = _access.Manager as IRecipeManObject3;
			IRecipeManagerStorageSettings2 settings2 = settings as IRecipeManagerStorageSettings2;
			if (manager != null && manager.RecipesInPlc && settings2 != null && settings2.AutoSaveRecipes && settings.StorageType != RecipeManagerStorageType.DoNotUseRecipes)
			{
				string stFile = DeviceFolder(settings.FilePath) + "/" + RecipeFileAccess.DefaultFileName(stRecipe, _access.DefinitionName, settings);
				RecipeFileAccess.Save(definition, recipe, OnlineDevice.LocalPath(stFile), settings, nTimeoutMs);
			}
		}

		public void Dispose()
		{
			foreach (RecipeOnlineVariable onlineVariable in _onlineVariables)
				onlineVariable.Detach();
			_onlineVariables.Clear();
		}

		/// <summary>Throws unless the application is logged in and the controller knows every variable.</summary>
		void CheckAccessible(RecipeDefinitionObject definition)
		{
			if (_applicationGuid == Guid.Empty)
				throw new InvalidOperationException(string.Format("The recipe definition '{0}' belongs to no application.", _access.DefinitionName));
			if (!SimulatedController.Instance.IsLoggedIn(_applicationGuid))
				throw new InvalidOperationException("The application of the recipe definition is not logged in.");
			List<string> unknown = new List<string>();
			foreach (RecipeVariable variable in definition.VariableList)
			{
				if (SimulatedController.Instance.Read(_applicationGuid, variable.VariableName) == null)
					unknown.Add(variable.VariableName);
			}
			if (unknown.Count > 0)
				throw new InvalidOperationException(string.Format("The controller does not know these variables of the recipe definition: {0}.", string.Join(", ", unknown)));
		}

		/// <summary>
		/// The device folder of the recipe files, where the upload from the device looks for them: "./recipes" is
		/// "/recipes", a path with a drive or a leading slash is itself, any other the device's root.
		/// </summary>
		static string DeviceFolder(string stFilePath)
		{
			string stPath = stFilePath ?? string.Empty;
			if (stPath.StartsWith("."))
				return stPath.Substring(1);
			return stPath.Contains(":") || stPath.StartsWith("/") ? stPath : string.Empty;
		}

		/// <summary>A numeric value below min or above max becomes that limit; other values stay as they are.</summary>
		static string Limit(string stValue, IRecipeVariableBoundaries boundaries)
		{
			decimal value, limit;
			if (!TryParseNumber(stValue, out value))
				return stValue;
			if (TryParseNumber(boundaries.LowerBound, out limit) && value < limit)
				return boundaries.LowerBound;
			if (TryParseNumber(boundaries.UpperBound, out limit) && value > limit)
				return boundaries.UpperBound;
			return stValue;
		}

		/// <summary>Parses a numeric IEC literal: an optional type prefix (INT#), an optional base (16#FF), underscores.</summary>
		internal static bool TryParseNumber(string stLiteral, out decimal value)
		{
			value = 0;
			if (string.IsNullOrEmpty(stLiteral))
				return false;
			string stText = stLiteral.Trim().Replace("_", string.Empty);
			int nHash = stText.IndexOf('#');
			if (nHash > 0 && !char.IsDigit(stText[0]))
				stText = stText.Substring(nHash + 1);
			nHash = stText.IndexOf('#');
			if (nHash > 0)
			{
				int nBase;
				if (!int.TryParse(stText.Substring(0, nHash), out nBase) || (nBase != 2 && nBase != 8 && nBase != 16))
					return false;
				try
				{
					value = Convert.ToUInt64(stText.Substring(nHash + 1), nBase);
					return true;
				}
				catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
				{
					return false;
				}
			}
			return decimal.TryParse(stText, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}
	}

	/// <summary>
	/// A variable of a definition as the editor monitors it while online: the online manager's monitored
	/// reference to its expression, which while monitoring is suspended is not accessible and reports no change.
	/// </summary>
	class RecipeOnlineVariable : IRecipeOnlineVariable, IOnlineVarRef
	{
		readonly OnlineVarRef _varRef;
		bool _bMonitoring = true;

		/// <summary>An expression without a type (it does not resolve) gives no reference.</summary>
		public RecipeOnlineVariable(Guid applicationGuid, RecipeExpression expression)
		{
			if (expression.Type == null)
				return;
			_varRef = new OnlineVarRef(applicationGuid, expression);
			_varRef.Changed += varRef =>
			{
				if (_bMonitoring)
					Changed?.Invoke(this);
			};
		}

		public event OnlineVarRefEventHandler Changed;

		public IOnlineVarRef OnlineVarRef
		{
			get { return _varRef != null ? this : null; }
		}

		public void SuspendMonitoring()
		{
			_bMonitoring = false;
		}

		public void ResumeMonitoring()
		{
			_bMonitoring = true;
		}

		public IExpression Expression
		{
			get { return _varRef.Expression; }
		}

		public object Value
		{
			get { return _bMonitoring ? _varRef.Value : null; }
		}

		public VarRefState State
		{
			get { return _bMonitoring ? _varRef.State : VarRefState.NotAccessible; }
		}

		public bool Forced
		{
			get { return _varRef.Forced; }
		}

		public string GetStateMessage()
		{
			return _bMonitoring ? _varRef.GetStateMessage() : "Not monitored";
		}

		/// <summary>Stops listening to the controller.</summary>
		public void Detach()
		{
			if (_varRef != null)
				_varRef.Dispose();
		}
	}

	/// <summary>The expression of a recipe variable with the type the language model gives it.</summary>
	class RecipeExpression : IExpression
	{
		readonly string _stText;

		public RecipeExpression(string stText, IType type)
		{
			_stText = stText;
			Type = type;
		}

		public IType Type { get; private set; }

		public bool IsLiteral
		{
			get { return false; }
		}

		public ILiteralValue Literal(IScope scope)
		{
			return null;
		}

		public override string ToString()
		{
			return _stText;
		}
	}
}
