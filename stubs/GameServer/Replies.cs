// Part of the game-server stand-in: the envelope every reply travels in, the errors a request can
// end with, and the few reply shapes the server writes with its own classes (those whose client
// classes read the client's clock in their constructors).
using System;

namespace NomadsServer
{
	/// <summary>data.cs ConnectionData&lt;T&gt;; errorCode written as its number.</summary>
	internal sealed class Envelope
	{
		public int errorCode;
		public string code;
		public string errorMessage;
		public object result;
	}

	/// <summary>Codes of the server's own for requests the client has no special handling for
	/// (they reach its generic error dialog). The codes the client handles come from its own enums.</summary>
	internal enum ServerCode
	{
		BadRequest = 1001,
		NotEnoughCoin = 1002,
		NotEnoughStamina = 1003,
		BoxFull = 1004,
		PieceNotUsable = 1005,
	}

	/// <summary>A request that cannot be met: the envelope gets errorCode, code and errorMessage.</summary>
	internal sealed class ApiError : Exception
	{
		public readonly ServerConnection.ErrorCode ErrorCode;
		public readonly string Code;

		public ApiError(ServerConnection.ErrorCode errorCode, string code, string message) : base(message) {
			ErrorCode = errorCode;
			Code = code;
		}

		/// <summary>A business error: errorCode Unknown with the numeric code, e.g. PlayerPostman.ErrorCode.ExtendBoxNotEnoughGem.</summary>
		public static ApiError Of(Enum code, string message) {
			return new ApiError(ServerConnection.ErrorCode.Unknown, Convert.ToInt32(code).ToString(), message);
		}

		public static ApiError BadRequest(string message) {
			return Of(ServerCode.BadRequest, message);
		}
	}

	/// <summary>MessageBoxData.</summary>
	internal sealed class MessageBoxReply
	{
		public MessageData[] messages;
		public DateTime expired;
	}

	/// <summary>RelationshipData.</summary>
	internal sealed class FriendListReply
	{
		public RelationshipData.CompanionData[] friends;
		public int friendLimit;
		public int extendTimes;
		public DateTime expired;
	}

	/// <summary>RelationshipData.CompanionCandidates.</summary>
	internal sealed class CandidatesReply
	{
		public RelationshipData.CompanionData[] friends;
		public PlayerInfoData[] strangers;
		public DateTime expired;
	}
}
