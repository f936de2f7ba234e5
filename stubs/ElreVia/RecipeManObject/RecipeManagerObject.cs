// Stand-in of the ElreVia IDE: the recipe manager object of the recipe object plug-in.
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Projects;

namespace PELTELOR.ElreVia.RecipeManObject
{
	/// <summary>A recipe manager: its storage settings and whether the recipes live in the controller.</summary>
	[TypeGuid("{1FF26BD2-AA37-4218-8E6F-B6F4D58E4232}")]
	public class RecipeManagerObject : GenericObject2, IRecipeManObject3
	{
		[DefaultSerialization("StorageSettings")]
		RecipeManagerStorageSettings _settings = new RecipeManagerStorageSettings();

		[DefaultSerialization("RecipesInPlc")]
		bool _bRecipesInPlc;

		public RecipeManagerObject()
			: this(new RecipeManagerXml())
		{
		}

		public RecipeManagerObject(RecipeManagerXml xml)
		{
			_settings.StorageType = ParseEnum(xml.StorageType, RecipeManagerStorageType.Textual);
			_settings.FilePath = xml.FilePath ?? string.Empty;
			_settings.FileExtension = xml.FileExtension ?? string.Empty;
			_settings.TokenSeparator = xml.TokenSeparator ?? string.Empty;
			_settings.ColumnList = xml.ColumnList ?? string.Empty;
			_settings.AutoSaveRecipes = xml.AutoSaveRecipes;
			_settings.LoadType = ParseEnum(xml.LoadType, RecipeManagerLoadType.ExactMatchWholeList);
			_settings.WriteType = ParseEnum(xml.WriteType, RecipeManagerWriteType.LimitVariables);
			_settings.CompareRecipes = xml.CompareRecipes;
			_settings.OverwriteOnDownload = xml.OverwriteOnDownload;
			_bRecipesInPlc = xml.RecipesInPlc;
		}

		public IRecipeManagerStorageSettings StorageSettings
		{
			get { return _settings; }
		}

		public bool RecipesInPlc
		{
			get { return _bRecipesInPlc; }
			set { _bRecipesInPlc = value; }
		}

		static T ParseEnum<T>(string stValue, T defaultValue) where T : struct
		{
			T value;
			return Enum.TryParse(stValue, true, out value) && Enum.IsDefined(typeof(T), value) ? value : defaultValue;
		}
	}

	/// <summary>The storage settings of a recipe manager; the manager sets every one from its RecipeManagerXml.</summary>
	[TypeGuid("{F278D3F3-E346-47C6-BB8A-041016A014D2}")]
	public class RecipeManagerStorageSettings : GenericObject2, IRecipeManagerStorageSettings6
	{
		[DefaultSerialization("StorageType")]
		public RecipeManagerStorageType StorageType { get; set; }

		[DefaultSerialization("FilePath")]
		public string FilePath { get; set; }

		[DefaultSerialization("FileExtension")]
		public string FileExtension { get; set; }

		[DefaultSerialization("TokenSeparator")]
		public string TokenSeparator { get; set; }

		[DefaultSerialization("ColumnList")]
		public string ColumnList { get; set; }

		[DefaultSerialization("AutoSaveRecipes")]
		public bool AutoSaveRecipes { get; set; }

		[DefaultSerialization("LoadType")]
		public RecipeManagerLoadType LoadType { get; set; }

		[DefaultSerialization("WriteType")]
		public RecipeManagerWriteType WriteType { get; set; }

		[DefaultSerialization("CompareRecipes")]
		public bool CompareRecipes { get; set; }

		[DefaultSerialization("OverwriteOnDownload")]
		public bool OverwriteOnDownload { get; set; }
	}
}
