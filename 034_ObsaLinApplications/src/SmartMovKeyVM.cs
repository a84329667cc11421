/*
 * View model for one on-screen key. It holds the keyboard keys it binds to, a pressed state that
 * drives a highlight brush, and the text, image and function set by SetKeyContent and reset by
 * ClearKeyContent.
 */
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using WindowsInput;

namespace ObsaLin.Applications
{
    public class SmartMovKeyVM : NotificationObject
    {
        #region BindKeys
        private List<Key> bindKeys;
        public List<Key> BindKeys { get { return bindKeys; } }

        public SmartMovKeyVM(params Key[] keys)
        {
            // Copies the params array into a new list. The getter returns that list itself, so
            // callers can change it.
            this.bindKeys = new List<Key>(keys);
        }
        #endregion

        #region KeyPress
        private bool keyPressed;
        public bool KeyPress
        {
            get { return keyPressed; }
            set
            {
                keyPressed = value;
                this.RaisePropertyChanged(() => KeyPress);
                // KeyBackground is derived from KeyPress, so its change must be raised here too.
                this.RaisePropertyChanged(() => KeyBackground);
            }
        }
        #endregion

        #region KeyBackground
        public SolidColorBrush KeyBackground
        {
            get
            {
                // Pressed keys show DodgerBlue, and released keys are transparent.
                if (KeyPress)
                    return Brushes.DodgerBlue;
                else
                    return Brushes.Transparent;
            }
        }
        #endregion

        #region KeyContent
        private string content;
        public string Content
        {
            get { return content; }
            set
            {
                content = value;
                this.RaisePropertyChanged(() => Content);

            }
        }
        #endregion

        #region FunctionKey
        /// <summary>
        /// Unlike the other properties, it raises no change notification.
        /// </summary>
        public SmartMovFunctionKey FunctionKey { get; set; }
        #endregion

        #region KeyImage
        private ImageSource imageContent;
        public ImageSource ImageContent
        {
            get { return imageContent; }
            set
            {
                imageContent = value;
                this.RaisePropertyChanged(() => ImageContent);
            }
        }

        #endregion

        /// <summary>
        /// Image defaults to null, so setting a text-only key clears any earlier image.
        /// </summary>
        public void SetKeyContent(SmartMovFunctionKey key, string content, ImageSource image = null)
        {
            this.FunctionKey = key;
            this.Content = content;
            this.ImageContent = image; 

        }

        /// <summary>
        /// Restores the empty state: function None, empty text, no image.
        /// </summary>
        public void ClearKeyContent()
        {
            this.FunctionKey = SmartMovFunctionKey.None;
            this.Content = String.Empty;
            this.ImageContent = null;
        }
    }
}
