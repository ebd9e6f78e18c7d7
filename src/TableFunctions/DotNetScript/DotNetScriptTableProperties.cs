/*
 * Properties for the script-based table function, defaulting to a C# template and to the entry
 * point that names the template's main method. The templates are built as text, line by line. As
 * their generated comments describe, the script receives a DataSet of input tables named Input1,
 * Input2 and so on, and tables named Output1, Output2 and so on are returned.
 */
using Vallerio.DataSlave.DotNetScript;

namespace Vallerio.DataSlave.TableFunctions.DotNetScript
{
   /// <summary>
   /// Properties for the table function, defaulting to the C# table template.
   /// </summary>
   public class DotNetScriptTableProperties
      : DotNetScriptProperties
   {
      #region constructor(s)
      public DotNetScriptTableProperties()
      {
         // Each new instance gets a freshly built copy of the C# template text.
         this.SourceCode = DefaultSourceCodeCS();
         // The template's namespace, class and method joined with dots; renaming any of them in
         // the template means changing this too.
         this.EntryPoint = "DataSlave.Script.main";
      }
      #endregion

      #region internal static methods

      /// <summary>
      /// C# template whose main takes the DataSet of input tables the table function builds; it
      /// passes the first input through as the first output.
      /// </summary>
      internal static string DefaultSourceCodeCS()
      {
         // Builds the C# template line by line, so the generated text ends with a line break after
         // its closing brace.
         System.Text.StringBuilder result = new System.Text.StringBuilder();
         result.AppendLine("using System;");
         result.AppendLine("using System.Data;");
         result.AppendLine("");
         result.AppendLine("namespace DataSlave");
         result.AppendLine("{");
         result.AppendLine("   public class Script");
         result.AppendLine("   {");
         result.AppendLine("      /// <summary>");
         result.AppendLine("      /// Default entry point into table script function.");
         result.AppendLine("      /// </summary>");
         result.AppendLine("      /// <param name=\"tables\">A copy of each linked input table, named after its input (Input1, Input2...).</param>");
         result.AppendLine("      /// <remarks>Tables named after an output (Output1, Output2...) are returned. Throw exceptions to indicate errors.</remarks>");
         result.AppendLine("      public static void main(DataSet tables)");
         result.AppendLine("      {");
         result.AppendLine("         // enter table processing code here ");
         result.AppendLine("         ");
         result.AppendLine("         // return the first input as the first output");
         // The Contains check keeps a function with no linked input from failing; in that case no
         // table is returned.
         result.AppendLine("         if (tables.Tables.Contains(\"Input1\"))");
         // Renaming the table is enough to return it, since returned tables are picked by name.
         result.AppendLine("            tables.Tables[\"Input1\"].TableName = \"Output1\";");
         result.AppendLine("      }");
         result.AppendLine("   }");
         result.AppendLine("}");
         return result.ToString();
      }

      /// <summary>
      /// VB template with the same shape.
      /// </summary>
      internal static string DefaultSourceCodeVB()
      {
         // Builds the VB counterpart: the same namespace and class, a shared Main taking the
         // DataSet, and the same renaming of Input1 to Output1.
         System.Text.StringBuilder result = new System.Text.StringBuilder();
         result.AppendLine("Imports System");
         result.AppendLine("Imports System.Data");
         result.AppendLine("");
         result.AppendLine("Namespace DataSlave");
         result.AppendLine("");
         result.AppendLine("    Partial Public Class Script");
         result.AppendLine("");
         result.AppendLine("      ''' <summary>");
         result.AppendLine("      ''' Default entry point into table script function.");
         result.AppendLine("      ''' </summary>");
         result.AppendLine("      ''' <param name=\"tables\">A copy of each linked input table, named after its input (Input1, Input2...).</param>");
         result.AppendLine("      ''' <remarks>Tables named after an output (Output1, Output2...) are returned. Throw exceptions to indicate errors.</remarks>");
         result.AppendLine("      Public Shared Sub Main(ByVal tables As DataSet)");
         result.AppendLine("");
         result.AppendLine("         ' return the first input as the first output");
         // A single-line If, so no End If is needed.
         result.AppendLine("         If tables.Tables.Contains(\"Input1\") Then tables.Tables(\"Input1\").TableName = \"Output1\"");
         result.AppendLine("");
         result.AppendLine("      End Sub");
         result.AppendLine("");
         result.AppendLine("    End Class");
         result.AppendLine("");
         result.AppendLine("End Namespace");
         return result.ToString();
      }
      #endregion
   }
}
