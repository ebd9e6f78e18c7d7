/*
 * Supplies the script properties for the validate function. The constructor seeds new instances
 * with the C# template and the entry point string. DefaultSourceCodeCS and DefaultSourceCodeVB
 * build the starter templates that the validate wizard offers. Each template declares an entry
 * point that takes an object array and returns a Boolean (true in the template), plus a static
 * Reason property. After compiling, the validate function looks for Reason and uses its text when
 * the entry point returns false. Deleting Reason makes the function build a message from the input
 * values instead.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.XPath;

using Vallerio.DataSlave.DotNetScript;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.TableFunctions.Validate.ValidateFunctions.DotNetScript;

namespace Vallerio.DataSlave.TableFunctions.Validate.ValidateFunctions.DotNetScript
{
   public class DotNetScriptValidateProperties
      : DotNetScriptProperties
   {
      #region constructor(s)
      
      public DotNetScriptValidateProperties()
      {
         // New instances start from the C# template, whose namespace, class and method must match
         // EntryPoint below.
         this.SourceCode = DefaultSourceCodeCS();
         // Must name the entry method declared in the source; changing the template's namespace,
         // class or method name means changing this string too.
         this.EntryPoint = "DataSlave.Script.main";
      }
      #endregion

      #region internal static methods

      /// <summary>
      /// Built with AppendLine, so every line, the last included, ends with Environment.NewLine.
      /// </summary>
      internal static string DefaultSourceCodeCS()
      {
         System.Text.StringBuilder result = new System.Text.StringBuilder();
         result.AppendLine("using System;");
         result.AppendLine("");
         result.AppendLine("namespace DataSlave");
         result.AppendLine("{");
         result.AppendLine("   public class Script");
         result.AppendLine("   {");
         result.AppendLine("      /// <summary>");
         result.AppendLine("      /// Default entry point into validate script function.");
         result.AppendLine("      /// </summary>");
         result.AppendLine("      /// <param name=\"inputs\">An object array containing all the input values to the function.</param>");
         result.AppendLine("      /// <returns>True if the input values pass the validation logic, otherwise false.</returns>");
         result.AppendLine("      /// <remarks>Throw exceptions to indicate errors.</remarks>");
         // The return must be a Boolean because the validate function unboxes the result as bool,
         // and the single object[] parameter receives all linked input values.
         result.AppendLine("      public static bool main(object[] inputs)");
         result.AppendLine("      {");
         result.AppendLine("         // enter validation code here ");
         result.AppendLine("         ");
         result.AppendLine("         // return whether inputs are valid?");
         // The default passes every row until the user adds logic.
         result.AppendLine("         return true;");
         result.AppendLine("      }");
         result.AppendLine("      ");
         result.AppendLine("      /// <summary>");
         result.AppendLine("      /// Gets a description of why the last row failed validation.");
         result.AppendLine("      /// </summary>");
         result.AppendLine("      /// <remarks>This property is optional, if it is commented out");
         result.AppendLine("      /// then a default message will be created and used instead.</remarks>");
         // Static and string-typed to match the name and type the validate function passes to
         // FindProperty when it checks for a reason after compiling.
         result.AppendLine("      public static string Reason");
         result.AppendLine("      {");
         // A constant message, so every failing row reports the same text unless the user builds
         // it from the inputs.
         result.AppendLine("         get { return \"Failed validation script.\"; }");
         result.AppendLine("      }");
         result.AppendLine("   }");
         result.AppendLine("}");
         return result.ToString();
      }

      /// <summary>
      /// VB version of the same template: a Shared Main function returning Boolean, and a Shared
      /// read-only Reason property.
      /// </summary>
      internal static string DefaultSourceCodeVB()
      {
         System.Text.StringBuilder result = new System.Text.StringBuilder();
         result.AppendLine("Imports System");
         result.AppendLine("");
         result.AppendLine("Namespace DataSlave");
         result.AppendLine("");
         result.AppendLine("    Partial Public Class Script");
         result.AppendLine("");
         result.AppendLine("      ''' <summary>");
         result.AppendLine("      ''' Default entry point into validate script function.");
         result.AppendLine("      ''' </summary>");
         result.AppendLine("      ''' <param name=\"inputs\">An object array containing all the input values to the function.</param>");
         result.AppendLine("      ''' <returns>True if the input values pass the validation logic, otherwise false.</returns>");
         result.AppendLine("      ''' <remarks>Throw exceptions to indicate errors.</remarks>");
         result.AppendLine("      Public Shared Function Main(ByVal inputs() As Object) As Boolean");
         result.AppendLine("");
         result.AppendLine("         ' enter validation code here ");
         result.AppendLine("");
         result.AppendLine("         ' return whether inputs are valid?");
         result.AppendLine("         Return True");
         result.AppendLine("");
         result.AppendLine("      End Function");
         result.AppendLine("");
         result.AppendLine("      ''' <summary>");
         result.AppendLine("      ''' Gets a description of why the last row failed validation.");
         result.AppendLine("      ''' </summary>");
         result.AppendLine("      ''' <remarks>This property is optional, if it is commented out");
         result.AppendLine("      ''' then a default message will be created and used instead.</remarks>");
         // ReadOnly Shared property is the VB form of the C# static getter, so the same lookup
         // after compiling finds it.
         result.AppendLine("      Public Shared ReadOnly Property Reason() As String");
         result.AppendLine("         Get");
         // Assigning to the property's own name inside Get sets the value it returns, the VB
         // alternative to a Return statement.
         result.AppendLine("            Reason = \"Failed validation script.\"");
         result.AppendLine("         End Get");
         result.AppendLine("      End Property");
         result.AppendLine("");
         result.AppendLine("   End Class");
         result.AppendLine("");
         result.AppendLine("End Namespace");
         return result.ToString();
      }
      #endregion
   }
}
