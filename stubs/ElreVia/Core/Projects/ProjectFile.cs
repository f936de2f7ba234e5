// Stand-in of the ElreVia IDE: the project file of the host stand-in, a plain XML file read with XmlSerializer.
// It lists the device and its applications, their global variable lists, programs, struct types,
// recipe managers and recipe definitions. The object manager stand-in turns it into meta objects.
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace PELTELOR.ElreVia.Core.Projects
{
	[XmlRoot("Project")]
	public class ProjectFile
	{
		[XmlAttribute] public string Name;
		[XmlElement("Device")] public List<DeviceXml> Devices = new List<DeviceXml>();

		public static ProjectFile Load(string stPath)
		{
			using (var stream = File.OpenRead(stPath))
			{
				ProjectFile project = (ProjectFile)new XmlSerializer(typeof(ProjectFile)).Deserialize(stream);
				if (string.IsNullOrEmpty(project.Name))
					project.Name = Path.GetFileNameWithoutExtension(stPath);
				return project;
			}
		}
	}

	public class DeviceXml
	{
		[XmlAttribute] public string Name;
		[XmlElement("Application")] public List<ApplicationXml> Applications = new List<ApplicationXml>();
	}

	public class ApplicationXml
	{
		[XmlAttribute] public string Name;
		[XmlElement("GlobalVariableList")] public List<PouXml> GlobalVariableLists = new List<PouXml>();
		[XmlElement("Program")] public List<PouXml> Programs = new List<PouXml>();
		[XmlElement("Struct")] public List<PouXml> Structs = new List<PouXml>();
		[XmlElement("RecipeManager")] public List<RecipeManagerXml> RecipeManagers = new List<RecipeManagerXml>();
	}

	/// <summary>A global variable list, a program or a struct type with its variables or members.</summary>
	public class PouXml
	{
		[XmlAttribute] public string Name;
		[XmlElement("Variable")] public List<VariableXml> Variables = new List<VariableXml>();
	}

	/// <summary>A declaration: name, IEC type text (INT, ARRAY[0..2] OF REAL, a struct name), initial value.</summary>
	public class VariableXml
	{
		[XmlAttribute] public string Name;
		[XmlAttribute] public string Type;
		[XmlAttribute] public string Init;
		[XmlAttribute] public bool Constant;
		[XmlAttribute] public string Comment;
	}

	public class RecipeManagerXml
	{
		[XmlAttribute] public string Name;
		[XmlAttribute] public string StorageType = "Textual";
		[XmlAttribute] public string FilePath = "";
		[XmlAttribute] public string FileExtension = ".txtrecipe";
		[XmlAttribute] public string TokenSeparator = ";";
		[XmlAttribute] public string ColumnList = "0|1|2|3|4|5|6";
		[XmlAttribute] public bool RecipesInPlc = true;
		[XmlAttribute] public bool AutoSaveRecipes = true;
		[XmlAttribute] public string LoadType = "ExactMatchWholeList";
		[XmlAttribute] public string WriteType = "LimitVariables";
		[XmlAttribute] public bool CompareRecipes;
		[XmlAttribute] public bool OverwriteOnDownload;
		[XmlElement("RecipeDefinition")] public List<RecipeDefinitionXml> RecipeDefinitions = new List<RecipeDefinitionXml>();
	}

	public class RecipeDefinitionXml
	{
		[XmlAttribute] public string Name;
		[XmlElement("Variable")] public List<RecipeVariableXml> Variables = new List<RecipeVariableXml>();
		[XmlElement("Recipe")] public List<RecipeXml> Recipes = new List<RecipeXml>();
	}

	/// <summary>A row of a recipe definition: the variable's expression, its type text, display name, comment, min and max.</summary>
	public class RecipeVariableXml
	{
		[XmlAttribute] public string Variable;
		[XmlAttribute] public string Type;
		[XmlAttribute] public string Name = "";
		[XmlAttribute] public string Comment = "";
		[XmlAttribute] public string Min = "";
		[XmlAttribute] public string Max = "";
	}

	/// <summary>A recipe: one value per variable of its definition, in the order of the variables.</summary>
	public class RecipeXml
	{
		[XmlAttribute] public string Name;
		[XmlElement("Value")] public List<string> Values = new List<string>();
	}
}
