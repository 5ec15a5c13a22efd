namespace Privito.Communication.APhy;

/// <summary>
/// States of the byte-stream parser; escape states remember the byte that came before the escape.
/// </summary>
public enum RifStateEnum : byte
{
    RIF_STATE_IDLE,      /* Message separator seen, ready to receive new msg header */
    RIF_STATE_ESC_IDLE,  /* Escape char(Idle) seen, next char sets the msg we expect */
    RIF_STATE_MSG,        /* Msg header seen(non-log), copying payload, might be escape seq */
    RIF_STATE_ESC_MSG,    /* Esc char(Msg) seen, wait for next char, save previous char */
}
