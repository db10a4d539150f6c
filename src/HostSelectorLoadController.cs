/*
 * UI controller type declaring no members beyond its base class.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class HostSelectorLoadController : UIControllerBase
{
}
