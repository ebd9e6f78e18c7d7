/*
 * Runs a user script as a transform over the values of all linked input pins and spreads the array
 * it returns across the output pins by position. Execute compiles the script on first use and
 * caches it in _script, feeds saved Settings into it when the script has a Settings property, then
 * calls it with one object array. ShowPropertyPage edits a clone of the properties in the script
 * wizard. On OK it discards the cached script so the next run recompiles. Failures while compiling
 * or running set ErrorDescription and make Execute return false.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

using Vallerio.DataSlave.DotNetScript;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.DotNetScript
{
   /// <summary>
   /// Allows user defined .Net Script transformations via the TransformFunction class.
   /// </summary>
   public class DotNetScriptTransform 
      : TransformFunction, IAddIn
   {
      #region class data members
      /// <summary>
      /// Compiled script reused across Execute calls; null means compile on the next run, and
      /// ShowPropertyPage resets it when the user accepts new properties.
      /// </summary>
      private Script _script;
      #endregion

      #region IAddIn Members
      public Guid AddInGuid
      {
         get { return new Guid(0xd05aafbc, 0x6924, 0x4545, 0x91, 0xdc, 0x14, 0xb9, 0xdc, 0x12, 0x1d, 0x8e); }
      }

      public string AddInName
      {
         get { return ".Net Script"; }
      }

      public string AddInDescription
      {
         get { return "Uses .Net Script to process one or more inputs into one or more outputs."; }
      }

      public string AddInAuthor
      {
         get { return "Vallerio Software Ltd."; }
      }

      public string AddInVersion
      {
         get 
         { 
            Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            return ver.Major +"." + ver.Minor;
         }
      }
      #endregion

      public override string HelpKeyword
      {
         get { return @"Using_DB\UD_NET.htm"; }
      }

      #region constructor(s)
      /// <summary>
      /// Constructs a new DotNetScriptTransform instance.
      /// </summary>
      public DotNetScriptTransform()
      {
         this.Properties = new DotNetScriptTransformProperties();

         this.AllowMultipleInputs("Input", "Value passed into script function.");
         this.AllowMultipleOutputs("Output", "Value returned from script function");
      }
      #endregion

      #region protected methods
      protected override bool ShowPropertyPage()
      {
         bool result = false;

         DotNetScriptWizard form = new DotNetScriptWizard();
         form.Text = this.Name + " Properties";
         form.DefaultCS = DotNetScriptTransformProperties.DefaultSourceCodeCS();
         form.DefaultVB = DotNetScriptTransformProperties.DefaultSourceCodeVB();
         // The wizard edits a clone, so a cancelled dialog changes nothing.
         form.Properties = this.Properties.Clone();
         // Signature hints for the wizard: the entry point takes an Object[] and returns an
         // Object[], the shapes Execute passes in and casts back.
         form.SignatureReturn = "Object[]";
         form.SignatureParameters = new string[] { "Object[]" };

         if (form.ShowDialog() == DialogResult.OK)
         {
            _script = null;
            this.Properties = form.Properties as Vallerio.DataSlave.Mapping.Properties;
            result = true;
         }
         form.Dispose();
         return result;
      }
      #endregion

      #region public methods
      public override bool Execute(Vallerio.DataSlave.Mapping.OutputStream output)
      {
         bool ok = true;

         string oldDir = System.Environment.CurrentDirectory;
         // The working directory is switched to the application folder while the script compiles
         // and runs, then restored at the end of Execute.
         System.Environment.CurrentDirectory = Vallerio.DataSlave.Runtime.ApplicationFolder;

         try
         {
            if (_script == null)
            {
               if (output != null)
               {
                  output.WriteLine("Compiling script...");
               }

               Script script = (this.Properties as DotNetScriptProperties).CreateScript();
               script.Compile();
               // Set only after Compile succeeds, so a compilation error leaves _script null and
               // the next run recompiles.
               _script = script;

               if (output != null)
               {
                  output.WriteLine("Successfully compiled script.");
               }
            }

            try
            {
               // When the script has a Settings property, the stored Settings text is trimmed and
               // loaded into an object of the current value's type, which is assigned back. Any
               // failure here, including a null current value, is ignored.
               if (_script.FindProperty("Settings", "Object", false))
               {
                  object obj = _script.PropertyGet("Settings");
                  obj = Script.Load(obj.GetType(), (this.Properties as DotNetScriptProperties).Settings.Trim());
                  _script.PropertySet("Settings", obj);
               }
            }
            catch { }

            // Linked pin values, null ones included, are collected in the order Inputs enumerates
            // them. Unlinked pins are skipped, so indexes shift: with only the first and third
            // pins linked, the third pin's value arrives at index 1.
            ArrayList list = new ArrayList();
            foreach (FunctionInput input in this.Inputs)
            {
               if (input.IsLinked)
               {
                  list.Add(input.Value);
               }
            }
            object[] scriptInput = list.ToArray();

            // Arguments holds one element, the input array itself, which matches the entry point's
            // single object[] parameter.
            _script.Arguments = new object[] { scriptInput };

            _script.Execute();
            ok = true;

            // A null return or one that is not an object[] throws here and ends in the general
            // catch, leaving every output unchanged.
            object[] outputs = (object[])_script.ReturnValue;

            // Outputs are filled by position: with 3 returned values and 2 pins, values 0 and 1
            // are assigned and value 2 is dropped. Pins beyond the array's length keep their old
            // Value.
            for (int index = 0; index < outputs.Length; index++)
            {
               if (this.Outputs.Count > index)
               {
                  this.Outputs[index].Value = outputs[index];
               }
            }

         }
         catch (ScriptCompilationException ex)
         {
            if (output != null)
            {
               foreach (string error in ex.Errors)
               {
                  string[] parts = error.Split(new char[] { '|' });
                  // Each compiler error is split on '|' and written as "field0: (field1) field2".
                  output.WriteLine(string.Format("{0}: ({1}) {2}", parts[0], parts[1], parts[2]));
               }
            }
            ok = false;
            this.ErrorDescription = ex.Message;
         }
         catch (ScriptExecutionException ex)
         {
            ok = false;
            this.ErrorDescription = ex.Message;
         }
         catch (Exception ex)
         {
            ok = false;
            this.ErrorDescription = ex.Message;
         }

         System.Environment.CurrentDirectory = oldDir;
         return ok;
      }

      public override void LoadFromXmlNode(XmlNode node)
      {
         // Adds no loading of its own beyond the base class.
         base.LoadFromXmlNode(node);
      }
      #endregion
   }
}
