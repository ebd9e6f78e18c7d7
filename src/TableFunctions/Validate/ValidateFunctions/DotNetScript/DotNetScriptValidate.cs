/*
 * Runs a user script as a row validator: the values of all linked input pins go to the script as
 * one object array, and its Boolean return becomes the single output pin's value. The script is
 * compiled on first use and cached in _script, together with _reasonProperty, which records
 * whether it exposes a Reason property and is recomputed on every compile. When the script returns
 * false, InvalidReason comes from Reason if present, or otherwise is built from the input values
 * and the function's name. Compilation or runtime failures set ErrorDescription and make Execute
 * return false.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Vallerio.DataSlave.DotNetScript;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.TableFunctions.Validate.ValidateFunctions.DotNetScript
{
   /// <summary>
   /// Allows user defined .Net Script validation via the ValidateFunction class.
   /// </summary>
   public class DotNetScriptValidate 
      : ValidateFunction, IAddIn
   {
      #region class data members
      /// <summary>
      /// Compiled script reused across Execute calls; null forces a compile, and ShowPropertyPage
      /// resets it when new properties are accepted.
      /// </summary>
      private Script _script;
      /// <summary>
      /// Whether the compiled script has a Reason property; set only right after a compile, so it
      /// always describes the current _script.
      /// </summary>
      private bool _reasonProperty;
      #endregion

      #region IAddIn Members
      public Guid AddInGuid
      {
         get { return new Guid(0x64c791dd, 0x4f9f, 0x44cc, 0x89, 0xda, 0x25, 0x28, 0x7, 0x3d, 0xca, 0x41); }
      }

      public string AddInName
      {
         get { return ".Net Script"; }
      }

      public string AddInDescription
      {
         get { return "Uses .Net Script to determine whether the inputs are valid."; }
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
      /// Constructs a new DotNetScriptValidate instance.
      /// </summary>
      public DotNetScriptValidate()
      {
         this.Properties = new DotNetScriptValidateProperties();

         this.AllowMultipleInputs("Input", "Value passed into script function.");
         // Exactly one output pin; Execute writes the validation result to Outputs[0].
         this.Outputs.Add(new FunctionOutput("Output1", "Are the input values valid?"));
      }
      #endregion

      #region protected methods
      protected override bool ShowPropertyPage()
      {
         bool result = false;

         DotNetScriptWizard form = new DotNetScriptWizard();
         form.Text = this.Name + " Properties";
         form.DefaultCS = DotNetScriptValidateProperties.DefaultSourceCodeCS();
         form.DefaultVB = DotNetScriptValidateProperties.DefaultSourceCodeVB();
         form.Properties = this.Properties.Clone();
         // Signature hints for the wizard: an Object[] parameter and a Boolean return, which
         // Execute unboxes.
         form.SignatureReturn = "Boolean";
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
         // The working directory is the application folder while the script compiles and runs; the
         // old one is put back before returning.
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
               // Cached only after Compile succeeds, so a compilation error leaves _script null
               // and the next run recompiles.
               _script = script;

               if (output != null)
               {
                  output.WriteLine("Successfully compiled script.");
               }

               // Looked up once per compile rather than on each row, because the script instance
               // only changes when it is recompiled.
               _reasonProperty = _script.FindProperty("Reason", "string", true);
            }

            try
            {
               // Optional Settings: the stored text is loaded into an object of the current
               // value's type and assigned back. Failures, including a null current value, are
               // ignored.
               if (_script.FindProperty("Settings", "Object", false))
               {
                  object obj = _script.PropertyGet("Settings");
                  obj = Script.Load(obj.GetType(), (this.Properties as DotNetScriptProperties).Settings);
                  _script.PropertySet("Settings", obj);
               }
            }
            catch { }

            // Linked pin values, nulls included, are collected in enumeration order; unlinked pins
            // are skipped, so positions in the array shift.
            ArrayList list = new ArrayList();
            foreach (FunctionInput input in this.Inputs)
            {
               if (input.IsLinked)
               {
                  list.Add(input.Value);
               }
            }
            object[] scriptArguments = list.ToArray();

            _script.Arguments = new object[] { scriptArguments };

            _script.Execute();
            ok = true;
            // Unboxing throws if the script returns null or a non-Boolean, and the general catch
            // then handles it, leaving Outputs[0] unchanged.
            bool result = (bool)_script.ReturnValue;

            if (!result)
            {
               if (_reasonProperty)
               {
                  // A script-supplied reason takes priority over the generated message.
                  this.InvalidReason = _script.PropertyGet("Reason").ToString();
               }
               else
               {
                  // Each argument is quoted and joined with commas, e.g. inputs 5 and "abc" in a
                  // function named Check give "'5','abc' failed script validation: Check".
                  string args = "";
                  foreach (object arg in scriptArguments)
                  {
                     args = (args + (args.Length > 0 ? "," : "")) + "'" + arg.ToString() + "'";
                  }
                  this.InvalidReason = args + " failed script validation: " + this.Name;
               }
            }
            this.Outputs[0].Value = result;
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
      #endregion
   }
}
