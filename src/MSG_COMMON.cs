/*
 * Message ids of the common group: the group id 0 and ERROR, 1.
 */
using UnityEngine;
using System.Xml.Serialization;

public enum MSG_COMMON
{
	MSG_COMMON_ID = 0,
	ERROR = 1
}
