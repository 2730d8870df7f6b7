/*
 * Read-only bundle describing a requested view change. It holds the view to close, the view to
 * open, a status view, an animation, and pillar targeting by UID, index or activation parameter.
 * Each constructor sets one subset and the rest keep their defaults. There are no setters, so
 * values are fixed once the object is built.
 */
using DorreVan.Common;

namespace DorreVan.Common.Interfaces
{
    public class ViewStateArgs
    {
        #region local members
        private AppViewMode _close_view;
        private AppViewMode _open_view;
        private AnimationMode _animation_view;
        private AppViewMode _status_view;
        private string _uid_pillar;
        /// <summary>
        /// The field initializer runs before every constructor body, so IndexPillar is -1 unless
        /// one of the two index constructors supplies a value.
        /// </summary>
        private int _index_pillar = -1;
        private object _act_param;
        private bool _select_toolbar_button;
        #endregion

        public ViewStateArgs(AppViewMode _open_view)
        {
            this._open_view = _open_view;
        }

        public ViewStateArgs(AppViewMode _close_view, AppViewMode _open_view)
        {
            this._close_view = _close_view;
            this._open_view = _open_view;
        }

        public ViewStateArgs(AppViewMode _close_view, AppViewMode _open_view, AppViewMode _status_view)
        {
            this._close_view = _close_view;
            this._open_view = _open_view;
            this._status_view = _status_view;
        }

        /// <summary>
        /// The tooltip text is stored as the activation parameter and read back through ActParam.
        /// </summary>
        public ViewStateArgs(AppViewMode _open_view, AppViewMode _status_view, object _tooltip_text)
        {
            this._open_view = _open_view;
            this._status_view = _status_view;
            this._act_param = _tooltip_text;
        }

        /// <summary>
        /// Here the first argument is the view to open. In the overload taking two AppViewMode
        /// values it is the view to close, and the second argument's type picks the overload.
        /// </summary>
        public ViewStateArgs(AppViewMode _open_view, AnimationMode _animation_view)
        {
            this._open_view = _open_view;
            this._animation_view = _animation_view;
        }

        public ViewStateArgs(AppViewMode _close_view, AppViewMode _open_view,
                                AnimationMode _animation_view)
        {
            this._close_view = _close_view;
            this._open_view = _open_view;
            this._animation_view = _animation_view;
        }

        public ViewStateArgs(AppViewMode _close_view, AppViewMode _open_view,
                                string _uid_pillar, object _act_param)
        {
            this._close_view = _close_view;
            this._open_view = _open_view;
            this._uid_pillar = _uid_pillar;
            this._act_param = _act_param;
        }

        /// <summary>
        /// Without a close argument, CloseView stays NULLVIEW. SelectToolbarButton is false in
        /// every constructor that does not take it.
        /// </summary>
        public ViewStateArgs(AppViewMode _open_view, int _index_pillar,
                            bool _select_toolbar_button)
        {
            this._open_view = _open_view;
            this._index_pillar = _index_pillar;
            this._select_toolbar_button = _select_toolbar_button;
        }


        public ViewStateArgs(AppViewMode _close_view, AppViewMode _open_view,
                            int _index_pillar, bool _select_toolbar_button)
        {
            this._close_view = _close_view;
            this._open_view = _open_view;
            this._index_pillar = _index_pillar;
            this._select_toolbar_button = _select_toolbar_button;
        }
        #region Getter properties
        /// <summary>
        /// Unset fields read as NULLVIEW, NULL_ANIMATION, null or false. For example, new
        /// ViewStateArgs(AppViewMode.STANDARD) gives OpenView STANDARD, CloseView NULLVIEW and
        /// IndexPillar -1.
        /// </summary>
        public AppViewMode CloseView { get { return _close_view; } }
        public AppViewMode OpenView { get { return _open_view; } }
        public AnimationMode AnimationView { get { return _animation_view; } }
        public AppViewMode StatusView { get { return _status_view; } }
        public int IndexPillar { get { return _index_pillar; } }
        public string UidPillar { get { return _uid_pillar; } }
        public object ActParam { get { return _act_param; } }
        public bool SelectToolbarButton { get { return _select_toolbar_button; } }
        #endregion
    }
}
