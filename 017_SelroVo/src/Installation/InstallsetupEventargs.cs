namespace SelroVo.Installation
{
    public delegate void PreRegisterHandler(PreRegisterEventargs pre);

    /// <summary>
    /// The pre- and post-register handlers receive only their argument object, with no sender.
    /// </summary>
    public delegate void PostRegisterHandler(PostRegisterEventargs post);

    /// <summary>
    /// Event, das ausgelöst wird, wenn der Fortschritt des Registrierens sich ändert
    /// </summary>
    public delegate void RegisterProgressEventHandler(object sender, RegisterProgressEventargs e);

    /// <summary>
    /// Event, wenn alle Operationen des Regsitrierens beendet sind
    /// </summary>
    public delegate void RegisterCompletedEventHandler();
}
