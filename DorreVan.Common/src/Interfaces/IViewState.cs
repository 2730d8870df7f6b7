/*
 * View-state vocabulary. AppViewMode and AnimationMode values travel in ViewStateArgs, and
 * IViewChanger applies them. An IViewState activates or deactivates itself and raises
 * _changeViewState to ask for another state. It also inherits animation start and completion from
 * IElementAnimation.
 */
namespace DorreVan.Common.Interfaces
{
    public enum AppViewMode
    {
        /// <summary>
        /// As the first member, this value is what unset ViewStateArgs view fields hold.
        /// </summary>
        NULLVIEW,
        UNKNOWN,
        CLOSEAPP,
        FIRSTRUN,
        DOCKVIEW,
        PREFVIEW,
        ACTVPILLAR,
        ACTBYPARAM,
        STANDARD,
        MAXFRAME,
        TOOLTIP,
        SYSTRAY
    }

    public enum AnimationMode
    {
        NULL_ANIMATION,
        MNFR_SYSTRAY,
        MNFR_DOCKVEW,
        DCVW_SYSTRAY,
        DCVW_MNFR
    }

    public delegate void ChangeViewState(ViewStateArgs _view_state_args);
    public delegate void CompleteElementAnimation();

    public interface IElementAnimation
    {
        void BeginElementAnimation();
        event CompleteElementAnimation completeAnimation;
    }

    public interface IViewState: IElementAnimation
    {
        bool _Activate(ViewStateArgs _args);
        bool _Deactivate(bool _visiblity);
        void _SetTipWindow(string _text);
        event ChangeViewState _changeViewState;
    }

    public interface IViewChanger
    {
        bool ActivateState(ViewStateArgs _args);
    }
}
