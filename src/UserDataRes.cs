/*
 * Response carrying one UserDataModel in user.
 */
using UniLinq;
using UnityEngine;


public  class UserDataRes:BaseMsgPackDataRes
{
	public UserDataModel user;
}
