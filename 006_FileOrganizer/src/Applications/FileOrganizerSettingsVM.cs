/*
 * Backs the gateway settings screen. It holds an editable copy of the configuration and an ordered
 * list of group settings, lets the user add, remove and reorder groups and pick a destination
 * folder, and on accept writes everything back as one entity. modelRetrieved fills both from the
 * loaded Model by walking the chain of group units through their Child links. Accept maps them
 * back, rebuilds that chain in list order, submits it, publishes a menu refresh and closes the
 * screen. The order of the list is therefore the order of the chain that gets stored.
 */
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FileOrganizer.Domains;

using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Declarative;
using AutoMapper;
using System.Collections.ObjectModel;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;


namespace FileOrganizer.Applications
{
    [AutoCommands]
    public class FileOrganizerSettingsVM : GrasslandEditVM<FileOrganizerConfiguration>
    {
        #region Services

        /// <summary>
        /// Accept submits the finished configuration through this service.
        /// </summary>
        [Dependency]
        public IServiceBase<FileOrganizerConfiguration> FileOrganizerConfigurationService { get; set; }

        #endregion

        #region Commands Delegates

        /// <summary>
        /// Each command object is created the first time its property is read and is reused after
        /// that.
        /// </summary>
        DelegateCommand<GroupSettingModel> addCommand;
        DelegateCommand<GroupSettingModel> removeCommand;
        DelegateCommand<GroupSettingModel> upCommand;
        DelegateCommand<GroupSettingModel> downCommand;
        DelegateCommand browseCommand;
        DelegateCommand acceptCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// A new screen starts with an empty configuration and one blank group, so add, up and down
        /// have a row to act on.
        /// </summary>
        public FileOrganizerSettingsVM()
        {
            Configuration = new SettingsModel();
            Groups = new ObservableCollection<GroupSettingModel>()
            {
                new GroupSettingModel()
            };
            includes = new string[] { "FileOrganizerGroupUnit.Child" };
        }

        #endregion
       

        #region Binding Properties

        public ObservableCollection<GroupSettingModel> Groups  { get;set; }
        public SettingsModel Configuration { get;set; }

        #endregion

        #region Public Methods

        #region Commands

        public System.Windows.Input.ICommand AddCommand
        {
            get
            {
                return addCommand ?? (addCommand =new DelegateCommand<GroupSettingModel>(add));
            }
        }

        /// <summary>
        /// Inserts a blank group directly after the given one. A model that is not in the list
        /// gives index -1, so the new group goes to the top.
        /// </summary>
        void add(GroupSettingModel model)
        { 
            int index = Groups.IndexOf(model);
            Groups.Insert(index+1,new GroupSettingModel());
        }

        public System.Windows.Input.ICommand RemoveCommand
        {
            get
            {
                return removeCommand ?? (removeCommand = new DelegateCommand<GroupSettingModel>(remove));
            }
        }

        /// <summary>
        /// The group is removed only when the user answers OK in the confirmation box. Cancel
        /// leaves the list unchanged.
        /// </summary>
        void remove(GroupSettingModel model)
        {
            if (MessageBox.Show("Are you sure you want to remove this?", "Delete Confirmation", MessageBoxButton.OKCancel)==MessageBoxResult.OK)
            {
                this.Groups.Remove(model);
            }
        }

        public System.Windows.Input.ICommand UpCommand
        {
            get
            {
                return upCommand ?? (upCommand = new DelegateCommand<GroupSettingModel>(up,canUp));
            }
        }

        /// <summary>
        /// canUp keeps this from running on the first row, so the target index is never below zero.
        /// </summary>
        void up(GroupSettingModel item)
        { 
            var index = Groups.IndexOf(item);                        
            Groups.Move(index,index-1);
        }

        /// <summary>
        /// Disabled for a null item and for the first row.
        /// </summary>
        bool canUp(GroupSettingModel item)
        { 
            return item!=null ? Groups.IndexOf(item)!=0 : false;
        }

        public System.Windows.Input.ICommand DownCommand
        {
            get
            {
                return downCommand ?? (downCommand = new DelegateCommand<GroupSettingModel>(down,canDown));
            }
        }

        void down(GroupSettingModel item)
        {
            var index = Groups.IndexOf(item);
            Groups.Move(index, index+1);
        }

        /// <summary>
        /// Disabled for a null item and for the last row, which keeps down's target index inside
        /// the list.
        /// </summary>
        bool canDown(GroupSettingModel item)
        { 
            return item != null ? !(Groups.IndexOf(item)==Groups.Count-1) : false;
        }


        public System.Windows.Input.ICommand BrowseCommand
        {
            get
            {
                return browseCommand ?? (browseCommand = new DelegateCommand(Browse,CanBrowse));
            }
        }

        /// <summary>
        /// The dialog opens at the Desktop. DestinationPath changes only when the dialog returns
        /// OK.
        /// </summary>
        void Browse()
        { 
          System.Windows.Forms.FolderBrowserDialog folderDlg = new System.Windows.Forms.FolderBrowserDialog();
            folderDlg.Description = "Choose Directory for storing files";
            folderDlg.RootFolder = Environment.SpecialFolder.Desktop;
            var result = folderDlg.ShowDialog();
            if (result==System.Windows.Forms.DialogResult.OK)
            {
                Configuration.DestinationPath = folderDlg.SelectedPath;
            }
        }

        bool CanBrowse()
        {
            return true;
        }


        public System.Windows.Input.ICommand AcceptCommand
        {
            get
            {
                return acceptCommand ?? (acceptCommand=new DelegateCommand(Accept));
            }
        }

        void Accept()
        { 
         // A null or empty name shows an error and nothing is saved.
         if(string.IsNullOrEmpty(Configuration.Name)) {InteractionService.Error("Name can not be empty"); return;}
         var entity=Mapper.Map<FileOrganizerConfiguration>(Configuration);
         // The screen holds only the name, destination and web access: an edited gateway keeps
         // its stored access code, privacy and upload setting.
         if (entity.Id != 0) { entity.AccessCode = Model.AccessCode; entity.EnableAccessCode = Model.EnableAccessCode; entity.PrivateAccess = Model.PrivateAccess; entity.EnableUpload = Model.EnableUpload; }
         // The groups are mapped in screen order, and that order becomes the parent-to-child
         // chain.
         var groups=Mapper.Map<List<FileOrganizerGroupUnit>>(Groups);
         FileOrganizerGroupUnit item=null;
         // New units get temporary ids -1, -2 and so on, so that a parent's ChildId can point at a
         // child that has not been stored yet.
         int negativeCount = 0;
         // Each unit is marked before any temporary id is set, so a new unit is still at Id 0 and
         // is marked added. Example with stored 5, new, new: the second unit gets Id -1 and
         // ParentId 5, and 5's ChildId becomes -1. The third gets Id -2 and ParentId -1, and the
         // second's ChildId becomes -2.
         groups.ForEach((x) =>
              {
                  if(x.Id!=0)
                  {
                      x.EntityHandler.MarkAsModified();
                  }
                  else
                  {
                      x.EntityHandler.MarkAsAdded();
                  }
                  if(item!=null)
                  {
                      item.Child = x;
                      if(item.Id!=0)
                      {
                          x.ParentId=item.Id;
                      }
                      if(x.Id==0)
                      {
                          negativeCount=negativeCount-1;
                          x.Id = negativeCount;
                      }

                      item.ChildId = x.Id;
                  }
                  item = x;
              }
         );

         // The first unit becomes the chain head. A new first unit keeps Id 0, because temporary
         // ids go only to the units that follow it.
         if (groups.Count > 0)
         {
             entity.FileOrganizerGroupUnit = groups.First();
             entity.FileOrganizerGroupUnitId = groups.First().Id;
         }
         // An existing configuration is marked modified. A new one keeps the state it got from
         // mapping.
         if (entity.Id != 0) entity.EntityHandler.MarkAsModified();   
         // The entity is submitted first, then the menu refresh is published, then the screen
         // closes.
         FileOrganizerConfigurationService.Submit(entity);
         EventService.GetEvent<RefreshMenuEvent>().Publish(null);
         NavigationService.CloseWork(this);
        }

        #endregion


     

        #endregion

        #region Privated Methods

        /// <summary>
        /// Replaces Configuration and Groups with fresh objects mapped from the loaded Model. It
        /// follows Child from the head unit until null, so the list order matches the stored chain.
        /// </summary>
        protected override void modelRetrieved(Microsoft.Practices.Prism.UriQuery query)
        {
            this.Configuration = Mapper.Map<SettingsModel>(Model);
            this.Groups = new ObservableCollection<GroupSettingModel>();
            var nav = Model.FileOrganizerGroupUnit;
            while (nav != null)
            {
                GroupSettingModel g = Mapper.Map<GroupSettingModel>(nav);
                Groups.Add(g);
                nav = nav.Child;
            }
        }

        #endregion
    }
}
