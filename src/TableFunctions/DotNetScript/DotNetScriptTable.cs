/*
 * Runs a user-written script over the tables on its linked input pins and publishes the tables the
 * script leaves behind as output values. The constructor installs script properties and
 * variable-count input and output pins. ShowPropertyPage edits a cloned copy of those properties.
 * Execute compiles the script into _script on first use, pushes saved Settings into it, then calls
 * it with one DataSet argument. Input tables are copied into that DataSet under their pin names,
 * and after the call each table whose name matches an output pin becomes that pin's value.
 * Accepting the property dialog clears _script so the next run recompiles.
 */
using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.XPath;

using Vallerio.DataSlave.DotNetScript;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.TableFunctions.DotNetScript
{
   public class DotNetScriptTable 
      : TableFunction, IAddIn
   {
      #region class data members
      /// <summary>
      /// Icon-cache index shared by every instance; the static constructor sets it once, and it
      /// stays at its default 0 if loading the icons fails.
      /// </summary>
      private static int _iconIndex;
      #endregion

      static DotNetScriptTable()
      {
         try
         {
            // The resource name picks the _xp variant when the icon cache reports XP or later;
            // each size below opens its own stream on that resource.
            string iconName = "Vallerio.DataSlave.DotNetScript.dotnet_script"
               + (Runtime.IconCache.IsXPorLater ? "_xp.ico" : ".ico");

            Icon icon1 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(iconName), 16, 16);
            Icon icon2 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(iconName), 32, 32);
            Icon icon3 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(iconName), 48, 48);

            _iconIndex = Runtime.IconCache.AddIcons(icon1, icon2, icon3);
         }
         catch (Exception)
         {
         }
      }

      #region IAddIn Members
      public Guid AddInGuid
      {
         get { return new Guid(0xc05e12aa, 0xac0d, 0x4484, 0x94, 0x1f, 0xc1, 0xc6, 0x54, 0x52, 0xab, 0x79); }
      }

      public string AddInName
      {
         get { return ".Net Script"; }
      }

      public string AddInDescription
      {
         get { return "Uses .Net Script to process one or more input tables into one or more output tables."; }
      }

      public string AddInAuthor
      {
         get { return "Vallerio Software Ltd."; }
      }

      public string AddInVersion
      {
         get 
         { 
            Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            return ver.Major +"." + ver.Minor;
         }
      }
      #endregion

      public override string HelpKeyword
      {
         get { return @"Using_DB\UD_NET.htm"; }
      }

      public DotNetScriptTable()
      {
         // Both the wizard and Execute read Properties and cast it to DotNetScriptProperties, so
         // it must be set before either runs.
         this.Properties = new DotNetScriptTableProperties();
         this.AllowMultipleInputs("Input", "Table passed into script function.");
         this.AllowMultipleOutputs("Output", "Table returned from script function");

         this.IconIndex = _iconIndex;
      }

      protected override bool ShowPropertyPage()
      {
         bool result = false;

         DotNetScriptWizard form = new DotNetScriptWizard();
         form.Text = this.Name + " Properties";
         form.DefaultCS = DotNetScriptTableProperties.DefaultSourceCodeCS();
         form.DefaultVB = DotNetScriptTableProperties.DefaultSourceCodeVB();
         // The wizard edits a clone, so cancelling leaves the current properties untouched.
         form.Properties = this.Properties.Clone();
         // Tells the wizard that the entry point takes a single DataSet, the argument Execute
         // passes.
         form.SignatureParameters = new string[] { "System.Data.DataSet" };

         if (form.ShowDialog() == DialogResult.OK)
         {
            // Drops the compiled script so the next Execute recompiles from the accepted source.
            _script = null;
            this.Properties = form.Properties as Vallerio.DataSlave.Mapping.Properties;
            result = true;
         }
         form.Dispose();
         return result;
      }

      /// <summary>
      /// Compiled script cached across Execute calls; null means compile on the next run.
      /// </summary>
      Script _script;

      public override bool Execute(Vallerio.DataSlave.Mapping.OutputStream output)
      {
         bool ok = true;
         DataSet scriptInput = new DataSet();

         string oldDir = System.Environment.CurrentDirectory;
         // The process working directory is the application folder while the script compiles and
         // runs, so relative paths resolve there.
         System.Environment.CurrentDirectory = Vallerio.DataSlave.Runtime.ApplicationFolder;

         try
         {
            // Paired with UpdateProcessing after a successful run and with EndProcessing in the
            // finally block, which runs on every path.
            this.BeginProcessing(1);

            if (_script == null)
            {
               if (output != null)
               {
                  output.WriteLine("Compiling script...");
               }

               Script script = (this.Properties as DotNetScriptProperties).CreateScript();
               script.Compile();
               // Cached only after Compile succeeds, so a compilation error leaves _script null
               // and the next Execute tries again.
               _script = script;

               if (output != null)
               {
                  output.WriteLine("Successfully compiled script.");
               }
            }

            try
            {
               // Settings is optional: when the script has one, the type of its current value is
               // used to build an object from the stored Settings text, which is assigned back. A
               // null current value or a load failure throws and is ignored, and the run
               // continues.
               if (_script.FindProperty("Settings", "Object", false))
               {
                  object obj = _script.PropertyGet("Settings");
                  obj = Script.Load(obj.GetType(), (this.Properties as DotNetScriptProperties).Settings);
                  _script.PropertySet("Settings", obj);
               }
            }
            catch
            {
            }

            foreach (FunctionInput input in this.Inputs)
            {
               // Only linked pins holding a DataTable are passed; unlinked pins and non-table
               // values are skipped.
               if (input.IsLinked && input.Value is DataTable)
               {
                  // The copy keeps script changes off the upstream table, and the rename lets the
                  // script find each table by its pin name.
                  DataTable table = (input.Value as DataTable).Copy();
                  table.TableName = input.Name;

                  scriptInput.Tables.Add(table);
               }
            }

            // The script's single argument is the DataSet; the tables it holds after the call
            // decide the outputs.
            _script.Arguments = new object[] { scriptInput };
            _script.Execute();
            ok = true;

            foreach (FunctionOutput functionOutput in this.Outputs)
            {
               // An output pin whose name matches no table keeps its previous Value.
               if (scriptInput.Tables.Contains(functionOutput.Name))
               {
                  functionOutput.Value = scriptInput.Tables[functionOutput.Name];
               }
            }

            this.UpdateProcessing();
         }
         catch (ScriptCompilationException ex)
         {
            if (output != null)
            {
               foreach (string error in ex.Errors)
               {
                  // Each compiler error is split on '|' and its first three fields are written as
                  // "field0: (field1) field2".
                  string[] parts = error.Split(new char[] { '|' });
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
         finally
         {
            // Tables are detached from the DataSet, last first so the remaining indexes stay
            // valid. ADO.NET lets a table belong to only one DataSet, so the tables now held by
            // output pins are no longer owned by scriptInput.
            for (int index = scriptInput.Tables.Count - 1; index > -1; index--)
            {
               scriptInput.Tables.RemoveAt(index);
            }

            this.EndProcessing();
         }

         System.Environment.CurrentDirectory = oldDir;
         return ok;
      }
   }
}
