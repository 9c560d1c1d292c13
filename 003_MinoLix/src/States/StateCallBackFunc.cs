namespace MinoLix.Game.States
{
    /// <summary>
    /// A callback handed to a state as its user data, run when the state has done its work.
    /// </summary>
    public delegate void StateCallBackFunc();
}
