namespace ValUE.ViewModels.CustomMonitoring
{
    using System;
    using System.Windows.Input;

    using Tools.Mvvm;

    /// <summary>
    /// ViewModel for Comment of Monitoring Session
    /// </summary>
    public class CommentViewModel : ViewModelBaseExtended
    {
        private CommentsViewModel _container;
        private DateTime _timestamp;
        private string _text;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommentViewModel"/> class.
        /// </summary>
        /// <param name="container">Owning container</param>
        public CommentViewModel(CommentsViewModel container)
        {
            this._container = container;
        }

        /// <summary>
        /// Gets a value indicating whether text of the Comment is editable
        /// </summary>
        public bool IsEditable
        {
            // Editability is read from the container each time, so it changes for every comment at
            // once.
            get { return this._container.IsEditable; }
        }

        /// <summary>
        /// Gets or sets timetamp of the comment
        /// </summary>
        public DateTime Timestamp
        {
            get
            {
                return this._timestamp;
            }

            set
            {
                // TimestampDisplay depends on Timestamp but is not raised here, so bound displays
                // will not refresh when it changes.
                SetProperty(ref _timestamp, value);
            }
        }

        /// <summary>
        /// Gets or sets text of the comment
        /// </summary>
        public string Text
        {
            get
            {
                return _text;
            }

            set
            {
                SetProperty(ref _text, value);
            }
        }

        /// <summary>
        /// Gets displayable representation of the timestamp
        /// </summary>
        public string TimestampDisplay
        {
            get
            {
                // Uses the current culture's long time format and drops the date.
                return Timestamp.ToLongTimeString();
            }
        }

        /// <summary>
        /// Gets a command that removes comment from the list
        /// </summary>
        public ICommand RemoveCommand
        {
            get
            {
                // A new command is created on each read; it removes this comment from its owning
                // container.
                return new RelayCommand(() =>
                {
                    this._container.Remove(this);
                });
            }
        }
    }
}
