/*
 * Keeps favourite connection ids grouped by firm id, creating a firm's list on its first favourite
 * and removing the firm once its last favourite is unset, so no firm is left with an empty list.
 */
using System.Collections.Generic;

namespace Taltatia.RemoteAccess.App.Options;

/**
* Favourite connections model
*/
internal class Favourites {
	public const string SectionName = "Favourites";

	public Dictionary<string, List<long>> Firms { get; set; } = new();

	public bool IsFavourite(string firmId, long connectionId) {
		return Firms.ContainsKey(firmId) && Firms[firmId].Contains(connectionId);
	}

	public void SetFavourite(string firmId, long connectionId) {
		if (!Firms.ContainsKey(firmId)) {
			Firms.Add(firmId, new() {connectionId});

			return;
		}

		Firms[firmId].Add(connectionId);
	}

	public void UnsetFavourite(string firmId, long connectionId) {
		if (!Firms.ContainsKey(firmId)) {
			return;
		}

		Firms[firmId].Remove(connectionId);

		if (Firms[firmId].Count == 0) {
			Firms.Remove(firmId);
		}
	}
}
