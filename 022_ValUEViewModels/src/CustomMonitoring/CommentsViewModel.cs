/*
 * Keeps the comment list for a monitoring session and turns it into business records. AddComment
 * adds the text of NewCommentText with a timestamp, and Flush copies the items into
 * CustomMonitorUserComment objects and then empties the list. Set loads stored comments and makes
 * the list read-only through IsEditable, and Clear makes it editable again. Each CommentViewModel
 * receives this collection in its constructor.
 */
using System;
using System.Collections.Generic;
using ValUE.Business.CustomMonitoring;
using Tools.Mvvm;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace ValUE.ViewModels.CustomMonitoring
{
    public class CommentsViewModel : ViewModelBaseExtended
    {
        private bool _isEditable;
        private ObservableCollection<CommentViewModel> _items = new ObservableCollection<CommentViewModel>();

        private string _newCommentText = string.Empty;

        public CommentsViewModel()
        {
            IsEditable = true;
        }

        public ObservableCollection<CommentViewModel> Items
        {
            get { return _items; }
            set { SetProperty(ref _items, value); }
        }

        public bool IsEditable
        {
            get { return _isEditable; }
            set { SetProperty(ref _isEditable, value); }
        }

        public string NewCommentText
        {
            get { return _newCommentText; }
            set { SetProperty(ref _newCommentText, value); }
        }

        /// <summary>
        /// A new RelayCommand is built each time the property is read, so no instance is cached.
        /// </summary>
        public ICommand AddCommentCommand => new RelayCommand(AddComment);

        private void AddComment()
        {
            // Empty or whitespace-only text is ignored, and the text field keeps its content.
            if (string.IsNullOrWhiteSpace(NewCommentText))
            {
                return;
            }

            Items.Add(new CommentViewModel(this) { Timestamp = DateTime.Now, Text = NewCommentText });
            // The text is reset only after a successful add, so the input box is cleared for the
            // next comment.
            NewCommentText = string.Empty;
        }

        public void Clear()
        {
            Items.Clear();
            IsEditable = true;
        }

        public void Remove(CommentViewModel item)
        {
            Items.Remove(item);
        }

        /// <summary>
        /// Returns null, not an empty list, when there are no comments, so callers must check for
        /// null.
        /// </summary>
        public List<CustomMonitorUserComment> Flush()
        {
            if (Items.Count > 0)
            {
                var clone = Items.Select(x => new CustomMonitorUserComment() { Timestamp = x.Timestamp, Text = x.Text }).ToList();
                Clear();
                return clone;
            }

            return null;
        }

        /// <summary>
        /// The comments argument must not be null, because the foreach would throw.
        /// </summary>
        public void Set(IEnumerable<CustomMonitorUserComment> comments)
        {
            Items.Clear();
            // Loaded comments are shown read-only until Clear sets IsEditable back to true.
            IsEditable = false;

            foreach (var comment in comments)
            {
                var commentVM = new CommentViewModel(this) { Timestamp = comment.Timestamp, Text = comment.Text };
                Items.Add(commentVM);
            }
        }
    }
}
