/*
 * Backs the navigation menu. It exposes icon images, two role flags, and commands that open list
 * and work views through GrasslandNavigationService, back up and restore the data folder as .gbp
 * zip archives, open or change that folder, and toggle training mode. Authorization for the
 * document and configuration commands is cached in two flags, which are set only when a
 * UserChangeEvent arrives, so both read false until then. Training mode is tracked by the
 * TrainingText label together with a training.zip snapshot in the data folder, and the label
 * decides which way the toggle goes. Services are resolved from the container at the moment each
 * command runs.
 */
using System;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Grassland.Infrastructure.Navigation;
using Grassland.ServerSetup;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System.Windows.Input;
using Grassland.Applications;
using Grassland.Foundation;
using System.IO;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using FontAwesome.WPF;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Reflection;
using System.Windows.Media;
using System.Diagnostics;
using Grassland.Declarative;
using Grassland.ZipIntegration;
namespace Grassland
{
    [AutoCommands]
   public class NavigationViewModel : NotificationObject
   { 
       /// <summary>
       /// Result of the Document.Update rule for the current user, written only by userChanged;
       /// canDocumentSettings and canDocumentTemplates both return it, so they stay false until the
       /// first user change.
       /// </summary>
       private bool canDocumentSettingsAuthorize;
	   /// <summary>
	   /// Result of the Configuration rule for the current user, written only by userChanged and
	   /// returned by canSettings.
	   /// </summary>
	   private bool canSettingsAuthorize;

        [Dependency]
       public IEventAggregator EventService { get; set; } 
       [Dependency]
       public IGrasslandSecurityGuard SecurityGuard { get; set; }
      [Dependency]
       public IUnityContainer Container { get; set; }
      [Dependency]
      public ILocalSettingsManager LocalSettingsManager { get; set; }
      [Dependency]
      public ExceptionManager ExceptionManager { get; set; }

        /// <summary>
        /// Each icon is filled once in the constructor with a FontAwesome glyph drawn in
        /// CornflowerBlue.
        /// </summary>
        public ImageSource DataFolderIcon { get; set; }
        public ImageSource BackupIcon { get; set; }
        public ImageSource RestoreIcon { get; set; }
        public ImageSource UpdateIcon { get; set; }
        public ImageSource DocumentSettingsIcon { get; set; }
        public ImageSource ServerIcon { get; set; }
        public ImageSource AboutIcon { get; set; }
        public ImageSource TrainningIcon { get; set; }
        public ImageSource SettingsIcon { get; set; }
        public ImageSource RestrictedAccessIcon { get; set; }

      /// <summary>
      /// Uses the constructor parameters instead of the [Dependency] properties, because Unity sets
      /// those properties only after the constructor returns.
      /// </summary>
      public NavigationViewModel(IEventAggregator eventService, ILocalSettingsManager localSettingsManager)
      {  
          eventService.GetEvent<UserChangeEvent>().Subscribe(userChanged); 
          var datafolder = localSettingsManager.CurrentDataFolder;
          // The label reflects whether a training snapshot exists: when training.zip is present it
          // reads Off Training Mode, offering to leave training mode.
          TrainingText = File.Exists(Path.Combine(datafolder, "training.zip")) ? "Off Training Mode" : "On Training Mode";
          DataFolderIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.FolderOpenOutline, Brushes.CornflowerBlue);
          BackupIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.Save, Brushes.CornflowerBlue);
          RestoreIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.History, Brushes.CornflowerBlue);
          UpdateIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.Refresh, Brushes.CornflowerBlue);
          DocumentSettingsIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.FileTextOutline, Brushes.CornflowerBlue);
          ServerIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.Server, Brushes.CornflowerBlue);
          AboutIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.InfoCircle, Brushes.CornflowerBlue);
          TrainningIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.FutbolOutline, Brushes.CornflowerBlue);
          SettingsIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.Cogs, Brushes.CornflowerBlue);
          RestrictedAccessIcon= ImageAwesome.CreateImageSource(FontAwesomeIcon.MinusCircle, Brushes.CornflowerBlue);
    }
      private void userChanged(string item)
      {
          // The rules are checked once per user change and the results are stored, so the can
          // methods only read the stored flags.
          canDocumentSettingsAuthorize = SecurityGuard.Authorized(RuleSet<GrasslandAuthorizationRules>.Rule(x => x.Document.Update));
		  canSettingsAuthorize = SecurityGuard.Authorized(RuleSet<GrasslandAuthorizationRules>.Rule(x => x.Configuration));
      }

      /// <summary>
      /// True for a standalone install or for any install that is not a client, so a standalone
      /// install that is also flagged as a client still counts as a server.
      /// </summary>
      public bool Server => LocalSettingsManager.IsStandalone || !LocalSettingsManager.IsClient;

      public bool Client=> LocalSettingsManager.IsClient;
       
      [AutoCommand]
      void DocumentSettings()
      {  
          // The navigation service is resolved on each call rather than injected; the document
          // control list opens in window display mode.
          var navService = Container.Resolve<GrasslandNavigationService>();
          navService.RequestList(typeof(DocumentControlListV), DisplayMode.Window);
      }
      bool canDocumentSettings()
      {
           return canDocumentSettingsAuthorize;
      } 
       [AutoCommand]
      void DocumentTemplates()
      {
          var navService = Container.Resolve<GrasslandNavigationService>();
          navService.RequestList(typeof(GeneralDocumentTemplateListV), DisplayMode.Window);
      }
      bool canDocumentTemplates()
      {
          return canDocumentSettingsAuthorize;
      }

       [AutoCommand]
       void Settings()
       {
           var navService = Container.Resolve<GrasslandNavigationService>();
           // Opens the configurations as a work view rather than a list, guarded by canSettings.
           navService.RequestWork(typeof(GrasslandConfigurationsV));
       }
       bool canSettings()
       {
           return canSettingsAuthorize;
       }

       [AutoCommand]
      void Backup()
      {
           GrasslandInteractionService grasslandInteractionService = Container.Resolve<GrasslandInteractionService>();
           Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
           saveFileDialog.Filter = "Grassland Backup files (*.gbp)|*.gbp";
           saveFileDialog.FilterIndex = 0;
           saveFileDialog.RestoreDirectory = true; 
           // Default name is the product code followed directly by a 12-digit yyMMddHHmmss stamp
           // and -data.gbp; for product code PC that gives PC, then the stamp, then -data.gbp,
           // with no separator before the stamp.
           saveFileDialog.FileName =LocalSettingsManager.ProductCode  +DateTime.Now.ToString("yyMMddHHmmss") + "-data.gbp";
           // Continues only when the dialog returns true, so cancelling skips the backup entirely.
           if (saveFileDialog.ShowDialog().Value)
           {  
               var datafolder = LocalSettingsManager.CurrentDataFolder;
               var zippedfolders = new List<string>();
               // GetFiles without a SearchOption lists only the top level of the folder, so files
               // in subfolders and files of other types are left out of this archive.
               zippedfolders.AddRange(Directory.GetFiles(datafolder, "*.sdf"));
               zippedfolders.AddRange(Directory.GetFiles(datafolder, "*.configuration"));           
               try
               {
                   // Any exception from zipping ends in the same generic error message, and the
                   // success message is not shown.
                   ZipHelper.Zip(saveFileDialog.FileName, zippedfolders.ToArray());
                   grasslandInteractionService.Success("Data is successfully backup.");
               }
               catch (Exception)
               {
                   grasslandInteractionService.Error("Data backup failed.");
               }
           }
      }

       [AutoCommand]
      void backupAll()
      {
           var grasslandInteractionService = Container.Resolve<GrasslandInteractionService>();
           Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
           saveFileDialog.Filter = "Grassland Backup files (*.gbp)|*.gbp";
           saveFileDialog.FilterIndex = 0;
           saveFileDialog.RestoreDirectory = true;
           // This default name puts a hyphen between the product code and the stamp and has no
           // -data suffix, which keeps it apart from Backup's names.
           saveFileDialog.FileName = LocalSettingsManager.ProductCode + "-" + DateTime.Now.ToString("yyMMddHHmmss") + ".gbp";
           if (saveFileDialog.ShowDialog().Value)
           {
               var datafolder = LocalSettingsManager.CurrentDataFolder;

               try
               {
                   ZipHelper.ZipDirectory(saveFileDialog.FileName, datafolder);
                   grasslandInteractionService.Success("Data is successfully backup.");
               }
               catch (Exception)
               {
                   grasslandInteractionService.Error("Data backup failed.");
               }
           }
      }

       [AutoCommand]
      void Restore()
      {
          var grasslandInteractionService = Container.Resolve<GrasslandInteractionService>();
          Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();                 
          openFileDialog.Filter = "Grassland backup files (*.gbp)|*.gbp";
          openFileDialog.FilterIndex = 0;
          openFileDialog.RestoreDirectory = true;    
          if (openFileDialog.ShowDialog().Value)
          {
              var datafolder = LocalSettingsManager.CurrentDataFolder;
              // Extracts over the current data folder. A failed unzip reports an error and the
              // success message is skipped.
              try
              {
                  // The argument order differs from Zip: the target folder comes first and the
                  // archive second.
                  ZipHelper.Unzip(datafolder, openFileDialog.FileName);
                  grasslandInteractionService.Success("Data is successfully restored.");
              }
              catch (Exception)
              {
                  grasslandInteractionService.Error("Data restore failed.");
              }
          }
      } 

       [AutoCommand]
       void Update()
       {
           // Updating is handed off entirely to the resolved MainWindow.
           var mainWindow = Container.Resolve<MainWindow>();
           mainWindow.Update();
       }
       [AutoCommand]
       void Support()
       {
           var supportView = Container.Resolve<SupportView>();
           supportView.Show();
       }
        [AutoCommand]
       void About()
       {
            // ShowDialog keeps this command waiting until the About window is closed.
            var window = Container.Resolve<AboutView>(); 
            window.ShowDialog();
       }
       [AutoCommand]
      void ServerSetup()
      {
          var navService = Container.Resolve<GrasslandNavigationService>();
          // Opens the server connection setup as a work view.
          navService.RequestWork(typeof(ServerConnectionV));
      }
      [AutoCommand]
       void openFolder()
       {
           // When no data folder is set, the folder that holds the running assembly is opened
           // instead.
           if(string.IsNullOrEmpty(LocalSettingsManager.CurrentDataFolder))
           {
               string path =Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
               Process.Start(path);
           }
           else
           {
               Process.Start(LocalSettingsManager.CurrentDataFolder);
           }
       }
       [AutoCommand]
       void changeFolder()
       {
           FolderBrowserDialog fbd = new FolderBrowserDialog();
           fbd.Description = "Choose Directory for storing Grassland application data.";//提示信息
           fbd.RootFolder = Environment.SpecialFolder.Desktop;//文件夹位置
           DialogResult dr = fbd.ShowDialog();     //显示FolderBrowserDialog对话框
           if (dr == System.Windows.Forms.DialogResult.OK) //如果点击'确定'按钮
           {
               // The chosen path is written and saved, and the user is asked to restart; nothing
               // here moves existing data into the new folder.
               LocalSettingsManager.DataDirectoryPath = fbd.SelectedPath;
               LocalSettingsManager.Save();
               System.Windows.Forms.MessageBox.Show("Please restart application for the changes.");
           }
           
       }
       [AutoCommand]
       void restrictedAccess()
       {
           var navService = Container.Resolve<GrasslandNavigationService>();
           // Passes a query with id set to 1 to the restricted access configuration view.
           var query = new UriQuery { { "id", "1" } };
           navService.RequestWork(typeof(RestrictedAccessConfigurationsV), query);
       }


       private string trainingText;
       private DelegateCommand trainingCommand;
       /// <summary>
       /// Also serves as the mode state: training() compares it with the exact text On Training
       /// Mode, so the wording here, in the constructor and in both mode methods must stay
       /// identical.
       /// </summary>
       public string TrainingText
       {
           get
           {
               return trainingText;
           }
           set
           {
               trainingText = value;
               RaisePropertyChanged(() => TrainingText);
           }
       }
       public ICommand TrainingCommand
      { 
          // Created on first read and reused for every later read.
          get { return trainingCommand ?? (trainingCommand = new DelegateCommand(training)); }
      } 
       void training()
       {           
           // Any label other than the exact On text, null included, takes the path that turns
           // training mode off.
           if (TrainingText == "On Training Mode")
           {
               onTrainingMode();
           }
           else
           {
               offTrainingMode(); 
           } 
       }
       void onTrainingMode()
       { 
           var grasslandInteractionService = Container.Resolve<GrasslandInteractionService>();
           var datafolder = LocalSettingsManager.CurrentDataFolder;
           // Re-reads the snapshot state first; if training.zip already exists the label switches
           // to Off, and it keeps that value if zipping then fails.
           TrainingText = File.Exists(Path.Combine(datafolder, "training.zip")) ? "Off Training Mode" : "On Training Mode";
           try
           {
               // The snapshot of the data folder is written into that same folder as training.zip,
               // and the label flips to Off only after this succeeds.
               ZipHelper.ZipDirectory(Path.Combine(datafolder,"training.zip"), datafolder);
               grasslandInteractionService.Success("Grassland In Training Mode Now.", "Training Mode Start");
               TrainingText = "Off Training Mode";
           }
           catch (Exception)
           {
               grasslandInteractionService.Error("Please restart Grassland and try again before login.", "On Training Failed");
           }  
       }
       void offTrainingMode()
       { 
           var grasslandInteractionService = Container.Resolve<GrasslandInteractionService>();
           var datafolder = LocalSettingsManager.CurrentDataFolder;
           try
           {
               // Extracts the snapshot back over the data folder before deleting it; if extraction
               // throws, the delete is skipped, so both the snapshot and the Off label remain for
               // another attempt.
               ZipHelper.Unzip(datafolder, Path.Combine(datafolder, "training.zip"));
               File.Delete(Path.Combine(datafolder, "training.zip"));
               grasslandInteractionService.Success("Grassland In Normal Mode Now.", "Training Mode End");
               TrainingText = "On Training Mode";
           }
           catch (Exception)
           {
               grasslandInteractionService.Error("Please restart Grassland and try again before login.", "Off Training Failed");
           }  
       }
   }
}
