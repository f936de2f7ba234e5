// Stand-in of the ElreVia IDE: recipe files of the recipe object plug-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.RecipeManObject
{
	/// <summary>
	/// Saves a recipe to a file and loads it back. A file holds one entry per variable of the definition, in
	/// its order; an entry holds the columns of the settings' column list, in that order (0 variable,
	/// 1 value, 2 type, 3 name, 4 comment, 5 min, 6 max). Textual storage writes an entry as a line, the
	/// columns joined by the token separator (a column holding the separator, a line break or a leading
	/// double quote is put in double quotes, inner double quotes doubled); binary storage writes the column
	/// numbers and then each entry's columns as strings.
	/// </summary>
	class RecipeFileAccess : IRecipeDefinitionFileAccess
	{
		internal const int COLUMN_VARIABLE = 0;
		internal const int COLUMN_VALUE = 1;
		internal const int COLUMN_TYPE = 2;
		internal const int COLUMN_NAME = 3;
		internal const int COLUMN_COMMENT = 4;
		internal const int COLUMN_MIN = 5;
		internal const int COLUMN_MAX = 6;
		const string BINARY_MAGIC = "ElreViaRecipeFile";

		/// <summary>The last folder of each file dialog, by the dialog's guid.</summary>
		static readonly Dictionary<Guid, string> s_lastFolders = new Dictionary<Guid, string>();

		readonly RecipeObjectAccess _access;

		public RecipeFileAccess(RecipeDefinitionObject definition)
		{
			_access = new RecipeObjectAccess(definition);
		}

		public string AskForRecipeFile(bool bOpenFile, string stTitle, Guid customFileDialogGuid)
		{
			IRecipeManagerStorageSettings settings = _access.StorageSettings;
			string stExtension = settings.FileExtension ?? string.Empty;
			using (FileDialog dialog = bOpenFile ? (FileDialog)new OpenFileDialog { CheckFileExists = true } : new SaveFileDialog { OverwritePrompt = true })
			{
				dialog.Title = stTitle;
				dialog.Filter = stExtension.Length > 0
					? string.Format("Recipe files (*{0})|*{0}|All files (*.*)|*.*", stExtension)
					: "All files (*.*)|*.*";
				dialog.DefaultExt = stExtension.TrimStart('.');
				string stFolder;
				if (!s_lastFolders.TryGetValue(customFileDialogGuid, out stFolder))
					stFolder = settings.FilePath;
				if (!string.IsNullOrEmpty(stFolder) && Directory.Exists(stFolder))
					dialog.InitialDirectory = Path.GetFullPath(stFolder);
				if (dialog.ShowDialog() != DialogResult.OK)
					return null;
				s_lastFolders[customFileDialogGuid] = Path.GetDirectoryName(dialog.FileName);
				return dialog.FileName;
			}
		}

		/// <summary>The file name a recipe is saved under by default: &lt;recipe&gt;.&lt;definition&gt;&lt;extension&gt;.</summary>
		internal static string DefaultFileName(string stRecipe, string stDefinition, IRecipeManagerStorageSettings settings)
		{
			return stRecipe + "." + stDefinition + settings.FileExtension;
		}

		public void SaveRecipe(string stRecipe, string stFilePath, int nTimeoutMs)
		{
			RecipeDefinitionObject definition = _access.Read(null);
			Save(definition, _access.FindRecipe(definition, stRecipe), ResolvePath(stFilePath, stRecipe), _access.StorageSettings, nTimeoutMs);
		}

		/// <summary>Writes a recipe of a definition to a file as the settings say.</summary>
		internal static void Save(RecipeDefinitionObject definition, Recipe recipe, string stFilePath, IRecipeManagerStorageSettings settings, int nTimeoutMs)
		{
			int[] columns = Columns(settings);
			List<string[]> entries = new List<string[]>();
			for (int i = 0; i < definition.VariableList.Count; i++)
			{
				RecipeVariable variable = (RecipeVariable)definition.VariableList[i];
				string[] entry = new string[columns.Length];
				for (int c = 0; c < columns.Length; c++)
					entry[c] = ColumnText(variable, recipe.Values[i].Value, columns[c]);
				entries.Add(entry);
			}
			string stFolder = Path.GetDirectoryName(Path.GetFullPath(stFilePath));
			Directory.CreateDirectory(stFolder);
			WithRetry(nTimeoutMs, () =>
			{
				using (FileStream stream = new FileStream(stFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					if (settings.StorageType == RecipeManagerStorageType.Binary)
						WriteBinary(stream, columns, entries);
					else
						WriteText(stream, entries, settings.TokenSeparator);
				}
			});
		}

		public void LoadRecipe(string stRecipe, string stFilePath, IRecipeDefinitionEditor optEditor, IRecipeManagerStorageSettings optStorageSettings)
		{
			IRecipeManagerStorageSettings settings = optStorageSettings ?? _access.StorageSettings;
			stFilePath = ResolvePath(stFilePath, stRecipe);
			int[] columns = Columns(settings);
			List<string[]> entries = null;
			WithRetry(3000, () =>
			{
				using (FileStream stream = new FileStream(stFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					entries = settings.StorageType == RecipeManagerStorageType.Binary
						? ReadBinary(stream, columns)
						: ReadText(stream, columns.Length, settings.TokenSeparator);
				}
			});

			RecipeDefinitionObject definition = _access.Read(optEditor);
			Recipe recipe = _access.FindRecipe(definition, stRecipe);
			Dictionary<int, IRecipeLoadedEntry> loaded = Match(definition, recipe, entries, columns, settings, stFilePath);

			IRecipeDefinitionEditor2 editor = optEditor as IRecipeDefinitionEditor2;
			if (editor != null)
			{
				editor.AssignRecipeValues(recipe.Id, loaded, settings);
				return;
			}
			_access.Modify(modified =>
			{
				Recipe target = _access.FindRecipe(modified, stRecipe);
				foreach (KeyValuePair<int, IRecipeLoadedEntry> pair in loaded)
				{
					RecipeVariable variable = (RecipeVariable)modified.VariableList.GetVariableById(pair.Key);
					IRecipeLoadedEntry entry = pair.Value;
					target.Values[modified.VariableList.IndexOf(variable)].Value = entry.Value;
					if (Array.IndexOf(columns, COLUMN_NAME) >= 0)
						variable.Name = entry.Name;
					if (Array.IndexOf(columns, COLUMN_COMMENT) >= 0)
						variable.Comment = entry.Comment;
					if (Array.IndexOf(columns, COLUMN_MIN) >= 0 || Array.IndexOf(columns, COLUMN_MAX) >= 0)
					{
						IRecipeVariableBoundaries boundaries = variable.Boundaries ?? variable.CreateBoundaries();
						boundaries.LowerBound = entry.MinVal;
						boundaries.UpperBound = entry.MaxVal;
						variable.Boundaries = boundaries;
					}
				}
			});
		}

		/// <summary>
		/// Pairs the file's entries with the variables, by the variable column when the file has one and by
		/// position otherwise. An exact match needs the same variables in the same order; matching single
		/// values takes the entries whose variable exists and skips the rest.
		/// </summary>
		static Dictionary<int, IRecipeLoadedEntry> Match(RecipeDefinitionObject definition, Recipe recipe, List<string[]> entries, int[] columns, IRecipeManagerStorageSettings settings, string stFilePath)
		{
			RecipeVariableList variables = definition.VariableList;
			int nVariableColumn = Array.IndexOf(columns, COLUMN_VARIABLE);
			IRecipeManagerStorageSettings3 settings3 = settings as IRecipeManagerStorageSettings3;
			bool bExact = settings3 == null || settings3.LoadType == RecipeManagerLoadType.ExactMatchWholeList;
			if (bExact)
			{
				string stMismatch = null;
				if (entries.Count != variables.Count)
					stMismatch = string.Format("it has {0} entries for {1} variables", entries.Count, variables.Count);
				for (int i = 0; stMismatch == null && nVariableColumn >= 0 && i < entries.Count; i++)
				{
					if (!string.Equals(entries[i][nVariableColumn], variables[i].VariableName, StringComparison.OrdinalIgnoreCase))
						stMismatch = string.Format("entry {0} is '{1}' where the definition has '{2}'", i + 1, entries[i][nVariableColumn], variables[i].VariableName);
				}
				if (stMismatch != null)
					throw new InvalidDataException(string.Format("The recipe file '{0}' does not match the variable list of the recipe definition: {1}.", stFilePath, stMismatch));
			}

			Dictionary<int, IRecipeLoadedEntry> loaded = new Dictionary<int, IRecipeLoadedEntry>();
			for (int e = 0; e < entries.Count; e++)
			{
				int nIndex = e;
				if (nVariableColumn >= 0)
				{
					nIndex = -1;
					for (int i = 0; i < variables.Count && nIndex < 0; i++)
					{
						if (string.Equals(entries[e][nVariableColumn], variables[i].VariableName, StringComparison.OrdinalIgnoreCase) && !loaded.ContainsKey(((RecipeVariable)variables[i]).Id))
							nIndex = i;
					}
				}
				if (nIndex < 0 || nIndex >= variables.Count)
					continue;
				RecipeVariable variable = (RecipeVariable)variables[nIndex];
				loaded[variable.Id] = new LoadedEntry(variable, recipe.Values[nIndex].Value, entries[e], columns);
			}
			return loaded;
		}

		/// <summary>A folder stands for the recipe's default file in it; a relative path is taken from the settings' file path.</summary>
		string ResolvePath(string stFilePath, string stRecipe)
		{
			IRecipeManagerStorageSettings settings = _access.StorageSettings;
			if (!Path.IsPathRooted(stFilePath) && !string.IsNullOrEmpty(settings.FilePath) && Directory.Exists(settings.FilePath))
				stFilePath = Path.Combine(settings.FilePath, stFilePath);
			if (Directory.Exists(stFilePath))
				stFilePath = Path.Combine(stFilePath, DefaultFileName(stRecipe, _access.DefinitionName, settings));
			return stFilePath;
		}

		static int[] Columns(IRecipeManagerStorageSettings settings)
		{
			List<int> columns = new List<int>();
			foreach (string stPart in (settings.ColumnList ?? string.Empty).Split('|'))
			{
				int nColumn;
				if (int.TryParse(stPart.Trim(), out nColumn) && nColumn >= COLUMN_VARIABLE && nColumn <= COLUMN_MAX && !columns.Contains(nColumn))
					columns.Add(nColumn);
			}
			if (columns.Count == 0)
				throw new InvalidOperationException(string.Format("The column list '{0}' of the recipe manager names no column.", settings.ColumnList));
			return columns.ToArray();
		}

		/// <summary>The text of a column of an entry: the variable's detail, or the given value for the value column.</summary>
		internal static string ColumnText(RecipeVariable variable, string stValue, int nColumn)
		{
			switch (nColumn)
			{
				case COLUMN_VARIABLE:
					return variable.VariableName;
				case COLUMN_VALUE:
					return stValue;
				case COLUMN_TYPE:
					return variable.TypeAsString;
				case COLUMN_NAME:
					return variable.Name;
				case COLUMN_COMMENT:
					return variable.Comment;
				case COLUMN_MIN:
					return variable.Boundaries != null ? variable.Boundaries.LowerBound : string.Empty;
				default:
					return variable.Boundaries != null ? variable.Boundaries.UpperBound : string.Empty;
			}
		}

		static void WriteText(Stream stream, List<string[]> entries, string stSeparator)
		{
			StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false));
			foreach (string[] entry in entries)
			{
				for (int c = 0; c < entry.Length; c++)
				{
					if (c > 0)
						writer.Write(stSeparator);
					string stText = entry[c] ?? string.Empty;
					if ((stSeparator.Length > 0 && stText.Contains(stSeparator)) || stText.StartsWith("\"") || stText.IndexOfAny(new[] { '\r', '\n' }) >= 0)
						stText = "\"" + stText.Replace("\"", "\"\"") + "\"";
					writer.Write(stText);
				}
				writer.Write("\r\n");
			}
			writer.Flush();
		}

		static List<string[]> ReadText(Stream stream, int nColumns, string stSeparator)
		{
			string stContent = new StreamReader(stream, Encoding.UTF8, true).ReadToEnd();
			List<string[]> entries = new List<string[]>();
			int nPos = 0;
			while (nPos < stContent.Length)
			{
				List<string> fields = new List<string>();
				bool bEndOfLine = false;
				while (!bEndOfLine)
				{
					StringBuilder field = new StringBuilder();
					if (nPos < stContent.Length && stContent[nPos] == '"')
					{
						nPos++;
						while (nPos < stContent.Length && !(stContent[nPos] == '"' && (nPos + 1 >= stContent.Length || stContent[nPos + 1] != '"')))
						{
							if (stContent[nPos] == '"')
								nPos++;
							field.Append(stContent[nPos++]);
						}
						nPos++;
					}
					while (nPos < stContent.Length && stContent[nPos] != '\r' && stContent[nPos] != '\n'
						&& !(stSeparator.Length > 0 && string.CompareOrdinal(stContent, nPos, stSeparator, 0, stSeparator.Length) == 0))
					{
						field.Append(stContent[nPos++]);
					}
					fields.Add(field.ToString());
					if (nPos < stContent.Length && stSeparator.Length > 0 && string.CompareOrdinal(stContent, nPos, stSeparator, 0, stSeparator.Length) == 0)
					{
						nPos += stSeparator.Length;
					}
					else
					{
						bEndOfLine = true;
						if (nPos < stContent.Length && stContent[nPos] == '\r')
							nPos++;
						if (nPos < stContent.Length && stContent[nPos] == '\n')
							nPos++;
					}
				}
				if (fields.Count == 1 && fields[0].Trim().Length == 0 && nColumns > 1)
					continue;
				if (fields.Count != nColumns)
					throw new InvalidDataException(string.Format("Entry {0} of the recipe file has {1} columns, the column list {2}.", entries.Count + 1, fields.Count, nColumns));
				entries.Add(fields.ToArray());
			}
			return entries;
		}

		static void WriteBinary(Stream stream, int[] columns, List<string[]> entries)
		{
			BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
			writer.Write(BINARY_MAGIC);
			writer.Write(columns.Length);
			foreach (int nColumn in columns)
				writer.Write(nColumn);
			writer.Write(entries.Count);
			foreach (string[] entry in entries)
			{
				foreach (string stText in entry)
					writer.Write(stText ?? string.Empty);
			}
			writer.Flush();
		}

		static List<string[]> ReadBinary(Stream stream, int[] columns)
		{
			BinaryReader reader = new BinaryReader(stream, Encoding.UTF8);
			if (reader.ReadString() != BINARY_MAGIC)
				throw new InvalidDataException("The file is not a binary recipe file.");
			int[] fileColumns = new int[reader.ReadInt32()];
			for (int c = 0; c < fileColumns.Length; c++)
				fileColumns[c] = reader.ReadInt32();
			if (string.Join("|", fileColumns) != string.Join("|", columns))
				throw new InvalidDataException(string.Format("The recipe file has the columns {0}, the column list {1}.", string.Join("|", fileColumns), string.Join("|", columns)));
			List<string[]> entries = new List<string[]>();
			int nEntries = reader.ReadInt32();
			for (int e = 0; e < nEntries; e++)
			{
				string[] entry = new string[columns.Length];
				for (int c = 0; c < entry.Length; c++)
					entry[c] = reader.ReadString();
				entries.Add(entry);
			}
			return entries;
		}

		/// <summary>Runs a file operation again while the file is locked by someone else, until the timeout.</summary>
		static void WithRetry(int nTimeoutMs, Action action)
		{
			DateTime end = DateTime.Now.AddMilliseconds(nTimeoutMs);
			while (true)
			{
				try
				{
					action();
					return;
				}
				catch (IOException e)
				{
					if (e is FileNotFoundException || e is DirectoryNotFoundException || DateTime.Now >= end)
						throw;
				}
				Thread.Sleep(100);
			}
		}
	}

	/// <summary>An entry of a recipe file; a column the file does not hold has the variable's current text.</summary>
	class LoadedEntry : IRecipeLoadedEntry
	{
		public LoadedEntry(RecipeVariable variable, string stCurrentValue, string[] entry, int[] columns)
		{
			Value = Column(entry, columns, RecipeFileAccess.COLUMN_VALUE, variable, stCurrentValue);
			Name = Column(entry, columns, RecipeFileAccess.COLUMN_NAME, variable, stCurrentValue);
			Comment = Column(entry, columns, RecipeFileAccess.COLUMN_COMMENT, variable, stCurrentValue);
			MinVal = Column(entry, columns, RecipeFileAccess.COLUMN_MIN, variable, stCurrentValue);
			MaxVal = Column(entry, columns, RecipeFileAccess.COLUMN_MAX, variable, stCurrentValue);
		}

		public string Value { get; private set; }
		public string Name { get; private set; }
		public string Comment { get; private set; }
		public string MinVal { get; private set; }
		public string MaxVal { get; private set; }

		static string Column(string[] entry, int[] columns, int nColumn, RecipeVariable variable, string stCurrentValue)
		{
			int nIndex = Array.IndexOf(columns, nColumn);
			return nIndex >= 0 ? entry[nIndex] : RecipeFileAccess.ColumnText(variable, stCurrentValue, nColumn);
		}
	}
}
