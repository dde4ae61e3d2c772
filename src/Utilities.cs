/*
 * Declares the shared enumerations and one delegate type for the LorneDex namespace, spread over
 * several namespace blocks. Most enums attach a Description attribute to each member, and those
 * texts can be read through reflection. ToString still returns the member name, such as "enIDLE".
 * Every enum sets its values explicitly, and value 0 is what an unassigned field holds.
 */
namespace LorneDex
{
	using ComponentModel = System.ComponentModel;

	public enum CustomUserUIactions
	{
		[System.ComponentModel.Description("UNKNOWN")]
		enNoneAction = 0,
		[System.ComponentModel.Description("FAVORITES")]
		enAddFavorites = 1,
		[System.ComponentModel.Description("ADD NEW CALL")]
		enAddCall = 2,
		[System.ComponentModel.Description("ASSISTED TRANSFER")]
		enAssignedTransfer = 3,
		[System.ComponentModel.Description("BLIND TRANSFER")]
		enBlindTransfer = 4
	}

	/// <summary>
	/// The 28 members run from 0 to 27. Each description is the member name without the "en"
	/// prefix, except enCONFERENCE, which is described as "CONFERENCE_ACTIVE". The default value is
	/// enIDLE, not enNOTINITIALIZED (23).
	/// </summary>
	public enum LinePartyState
	{
		[System.ComponentModel.Description("IDLE")]
		enIDLE = 0,
		[System.ComponentModel.Description("DIAL_TONE")]
		enDIAL_TONE = 1,
		[System.ComponentModel.Description("DIALING")]
		enDIALING = 2,
		[System.ComponentModel.Description("RINGING")]
		enRINGING = 3,
		[System.ComponentModel.Description("BUSY")]
		enBUSY = 4,
		[System.ComponentModel.Description("ACTIVE")]
		enACTIVE = 5,
		[System.ComponentModel.Description("HOLD")]
		enHOLD = 6,
		[System.ComponentModel.Description("INCOMING")]
		enINCOMING = 7,
		[System.ComponentModel.Description("CONFERENCE_ACTIVE")]
		enCONFERENCE = 8,
		[System.ComponentModel.Description("CONFERENCE_HOLD")]
		enCONFERENCE_HOLD = 9,
		[System.ComponentModel.Description("TRANSFER_HOLD")]
		enTRANSFER_HOLD = 10,
		[System.ComponentModel.Description("TRANSFER_ACTIVE")]
		enTRANSFER_ACTIVE = 11,
		[System.ComponentModel.Description("TRANSFERRING_DIAL_TONE")]
		enTRANSFERRING_DIAL_TONE = 12,
		[System.ComponentModel.Description("TRANSFERRING_DIALING")]
		enTRANSFERRING_DIALING = 13,
		[System.ComponentModel.Description("TRANSFERRING_RINGING")]
		enTRANSFERRING_RINGING = 14,
		[System.ComponentModel.Description("TRANSFERRING_BUSY")]
		enTRANSFERRING_BUSY = 15,
		[System.ComponentModel.Description("TRANSFERRING_ACTIVE")]
		enTRANSFERRING_ACTIVE = 16,
		[System.ComponentModel.Description("TRANSFERRING_HOLD")]
		enTRANSFERRING_HOLD = 17,
		[System.ComponentModel.Description("BLIND_TRANSFER_HOLD")]
		enBLIND_TRANSFER_HOLD = 18,
		[System.ComponentModel.Description("BLIND_TRANSFERRING_DIAL_TONE")]
		enBLIND_TRANSFERRING_DIAL_TONE = 19,
		[System.ComponentModel.Description("BLIND_TRANSFERRING_DIALING")]
		enBLIND_TRANSFERRING_DIALING = 20,
		[System.ComponentModel.Description("BLIND_TRANSFERRING_RINGING")]
		enBLIND_TRANSFERRING_RINGING = 21,
		[System.ComponentModel.Description("BLIND_TRANSFERRING_BUSY")]
		enBLIND_TRANSFERRING_BUSY = 22,
		[System.ComponentModel.Description("NOTINITIALIZED")]
		enNOTINITIALIZED = 23,
		[System.ComponentModel.Description("CFW")]
		enCFW = 24,
		[System.ComponentModel.Description("INPROCESS")]
		enINPROCESS = 25,
		[System.ComponentModel.Description("TRANSFERRING_INPROCESS")]
		enTRANSFERRING_INPROCESS = 26,
		[System.ComponentModel.Description("BLIND_TRANSFERRING_INPROCESS")]
		enBLIND_TRANSFERRING_INPROCESS = 27
	}

	public enum DefaultHomeScreen
	{
		[ComponentModel.Description("Favorites")]
		enScreenFavorites = 0,
		[ComponentModel.Description("Dialer/KeyPad")]
		enScreenDialerKeyPad = 1,
		[ComponentModel.Description("Dialer/SIP URI")]
		enScreenDialerSIP = 2,
		[ComponentModel.Description("Phone Book")]
		enScreenPhoneBook = 3,
		[ComponentModel.Description("Call Log")]
		enScreenCallLog = 4
	}

	/// <summary>
	/// These descriptions are display labels, since uppercase DD and YYYY are not .NET custom date
	/// specifiers.
	/// </summary>
	public enum DateFormat
	{
		[ComponentModel.Description("Day, Month Date, Year")]
		enDateFormat1 = 0,
		[ComponentModel.Description("Day, Date Month, Year")]
		enDateFormat2 = 1,
		[ComponentModel.Description("DD/MM/YYYY")]
		enDateFormat3 = 2,
		[ComponentModel.Description("DD/MM/YY")]
		enDateFormat4 = 3,
		[ComponentModel.Description("MM/DD/YYYY")]
		enDateFormat5 = 4,
		[ComponentModel.Description("MM/DD/YY")]
		enDateFormat6 = 5
	}

	/// <summary>
	/// enNone is 2 here and in DialerPhoneType, so an unassigned field reads as enTelnetIP or
	/// enVoIP rather than none.
	/// </summary>
	public enum DialerConnectionMethod
	{
		[ComponentModel.Description("Telnet")]
		enTelnetIP = 0,
		[ComponentModel.Description("Serial")]
		enSerial = 1,
		[ComponentModel.Description("None")]
		enNone = 2
	}

	public enum DialerPhoneType
	{
		[ComponentModel.Description("VoIP")]
		enVoIP = 0,
		[ComponentModel.Description("Telco")]
		enTelco = 1,
		[ComponentModel.Description("None")]
		enNone = 2
	}

	public enum LineRegistryStatus
	{
		[ComponentModel.Description("NO_PROXY_DEFINED")]
		enNoProxyDefined = 0,
		[ComponentModel.Description("NOT_REGISTERED")]
		enNotRegistered = 1,
		/// <summary>
		/// This member's description is "REGISTERED_PRIMARY", which differs from its name.
		/// </summary>
		[ComponentModel.Description("REGISTERED_PRIMARY")]
		enRegistered = 2,
		[ComponentModel.Description("REGISTERED_SECONDARY")]
		enRegisteredSecondary = 3,
		[ComponentModel.Description("USER_RECONFIGURE_REQUEST")]
		enUserReconfigureRequest = 4
	}

	/// <summary>
	/// The value is an index, not the count: the count is (value + 1) * 5, so enFifteen = 2 gives
	/// (2 + 1) * 5 = 15.
	/// </summary>
	public enum KeepFreqCallsNumbers
	{
		[ComponentModel.Description("5")]
		enFive = 0,
		[ComponentModel.Description("10")]
		enTen = 1,
		[ComponentModel.Description("15")]
		enFifteen = 2,
		[ComponentModel.Description("20")]
		enTwenty = 3,
		[ComponentModel.Description("25")]
		enTwentyFive = 4
	}

	public enum PhoneType
	{
		[ComponentModel.Description("Home")]
		enHome = 0,
		[ComponentModel.Description("Work")]
		enWork = 1,
		[ComponentModel.Description("Mobile")]
		enMobile = 2,
		[ComponentModel.Description("Main")]
		enMain = 3,
		[ComponentModel.Description("Office")]
		enOffice = 4,
		[ComponentModel.Description("Pager")]
		enPager = 5,
		[ComponentModel.Description("Other")]
		enOther = 6,
		/// <summary>
		/// Described as "Mobil", which keeps its text distinct from enMobile's "Mobile".
		/// </summary>
		[ComponentModel.Description("Mobil")]
		enMainMobile = 7,
		[ComponentModel.Description("SIP")]
		enSIP = 8
	}

	public enum CallHistoryType
	{
		/// <summary>
		/// enIncoming is 0, so the default is a received call, and enUnknown sits at 3.
		/// </summary>
		[ComponentModel.Description("Received")]
		enIncoming = 0,
		[ComponentModel.Description("Placed")]
		enPlaced = 1,
		[ComponentModel.Description("Missed")]
		enMissed = 2,
		[ComponentModel.Description("Unknown")]
		enUnknown = 3
	}

	/// <summary>
	/// Has no descriptions. Each value plus 7 equals the matching DND member of
	/// BoxSpecialNotifications; for example, enReject 2 gives 9, which is enDNDReject.
	/// </summary>
	public enum DNDStatus
	{
		enNotSet = 0,
		enMute = 1,
		enReject = 2
	}

	public enum CallTimerType
	{
		enCallTimerActive = 0,
		enCallTymerHold = 1
	}
}// namespace

namespace LorneDex
{
	/// <summary>
	/// Uses the usual sender-and-arguments shape for events that carry box notification data.
	/// </summary>
	public delegate void BoxSpecialNotificationsEventHandler(object sender, LorneDex.BoxSpecialNotificationsEventArgs e);
}

namespace LorneDex
{
	/// <summary>
	///  ClassEnum for the call forwarding type
	/// </summary>
	public enum CallForwardingType
	{
		/// <summary>
		/// enNone is 0 and is the default. Every description here starts with "CFW-", while
		/// LinePartyState.enCFW is described as plain "CFW".
		/// </summary>
		[System.ComponentModel.Description("CFW-NONE")]
		enNone = 0,
		[System.ComponentModel.Description("CFW-UNCONDITIONAL")]
		enAll = 1,
		[System.ComponentModel.Description("CFW-NO_REPLY")]
		enOnNoReply = 2,
		[System.ComponentModel.Description("CFW-BUSY")]
		enOnBusy = 3
	}
}

namespace LorneDex
{
	public enum AppDialerState
	{
		/// <summary>
		/// As value 0, a field that is never assigned reads as enNotInitialized.
		/// </summary>
		enNotInitialized = 0,
		/// <summary>
		/// App startup transient state.
		/// </summary>
		enStartUp = 1,
		/// <summary>
		/// typical app base state. Nothing important going on...
		/// </summary>
		enIdle = 2,
		/// <summary>
		/// At least one line active/in progress. Typical In-Call status
		/// </summary>
		enInCall = 3,
		enAddNewCall = 4,
		enOffHook = 5
	}
}

namespace LorneDex
{
	public enum BoxSpecialNotifications
	{
		/// <summary>
		/// Has no descriptions. Values fall into groups: microphone 1 to 2, volume 3 to 6, DND 7 to
		/// 9, and group volume 10 to 11.
		/// </summary>
		enNone = 0,
		enMicActive = 1,
		enMicMuted = 2,
		enVolumeUp = 3,
		enVolumeDown = 4,
		enVolumeMin = 5,
		enVolumeMax = 6,
		enDNDNotSet = 7,
		enDNDMute = 8,
		enDNDReject = 9,
		enGroupVolumeMax = 10,
		enGroupVolumeMin = 11
	}
}
