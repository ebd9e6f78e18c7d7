/*
 * Supplies the script properties for the transform function. The constructor seeds new instances
 * with the C# template and the entry point string. DefaultSourceCodeCS and DefaultSourceCodeVB
 * build starter templates that the transform's property wizard offers as defaults. Both templates
 * declare a static entry point that takes an object array and returns it unchanged, so a freshly
 * added transform passes the value at each position to the output pin at that same position.
 */
using System;
using System.Windows.Forms;
using System.Xml.XPath;

using Vallerio.DataSlave.DotNetScript;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.DotNetScript;

namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.DotNetScript
{
   /// <summary>
   /// Defines .Net Script transformation properties.
   /// </summary>
   public class DotNetScriptTransformProperties
      : DotNetScriptProperties
   {
      #region constructor(s)
      /// <summary>
      /// Constructs a new DotNetScriptTransformProperties instance.
      /// </summary>
      public DotNetScriptTransformProperties()
      {
         // New instances start from the C# template rather than empty source.
         this.SourceCode = DefaultSourceCodeCS();
         // EntryPoint names the namespace, class and method declared in the C# template, so
         // renaming any of them there means changing this string too.
         this.EntryPoint = "DataSlave.Script.main";
      }
      #endregion

      #region internal static methods

      /// <summary>
      /// Built line by line with AppendLine, so every line, the last included, ends with
      /// Environment.NewLine.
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
         result.AppendLine("      /// Default entry point into transform script function.");
         result.AppendLine("      /// </summary>");
         result.AppendLine("      /// <param name=\"inputs\">An object array containing all the input values.</param>");
         result.AppendLine("      /// <returns>An object array containing all output values.</returns>");
         result.AppendLine("      /// <remarks>Throw exceptions to indicate errors.</remarks>");
         // The parameter and return must both be object arrays: the transform's Execute passes the
         // linked input values as one object[] and casts the return to object[].
         result.AppendLine("      public static object[] main(object[] inputs)");
         result.AppendLine("      {");
         result.AppendLine("         // enter transformation code here ");
         result.AppendLine("         ");
         result.AppendLine("         // return output values");
         // Returning the inputs makes the default a pass-through, with input value i becoming
         // output pin i's value.
         result.AppendLine("         return inputs;");
         result.AppendLine("      }");
         result.AppendLine("   }");
         result.AppendLine("}");
         return result.ToString();
      }

      /// <summary>
      /// VB version of the same template, with a Partial class and a Shared function named Main
      /// that has the same object-array contract.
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
         result.AppendLine("      ''' Default entry point into transform script function.");
         result.AppendLine("      ''' </summary>");
         result.AppendLine("      ''' <param name=\"inputs\">An object array containing all the input values.</param>");
         result.AppendLine("      ''' <returns>An object array containing all output values.</returns>");
         result.AppendLine("      ''' <remarks>Throw exceptions to indicate errors.</remarks>");
         result.AppendLine("      Public Shared Function Main(ByVal inputs() As Object) As Object()");
         result.AppendLine("");
         result.AppendLine("         ' enter transformation code here ");
         result.AppendLine("");
         result.AppendLine("         ' return output values");
         // Same pass-through as the C# template: the input array goes straight back as the
         // outputs.
         result.AppendLine("         Return inputs");
         result.AppendLine("");
         result.AppendLine("        End Function");
         result.AppendLine("");
         result.AppendLine("    End Class");
         result.AppendLine("");
         result.AppendLine("End Namespace");

         return result.ToString();
      }
      #endregion
   }
}
