/*
 * Inherits all of MainTimerCountdown's behaviour unchanged.
 */
using UnityEngine;

public class NinjaCountdown : MainTimerCountdown
{

}
