/*
 * Caches one FloorSpellLocation per environment and room pair. Repeated requests return the same
 * instance, and entries are never removed.
 */
using Clicker.Core;
using System.Collections.Generic;

public static class FloorSpellLocations {
	private static Dictionary<int, Dictionary<int, FloorSpellLocation>> s_allFloors = new Dictionary<int, Dictionary<int, FloorSpellLocation>>();

	public static FloorSpellLocation GetLocation(int environment, int room) {
		Dictionary<int, FloorSpellLocation> roomsForEnvironment;
		// The inner dictionary for an environment is created the first time that environment is
		// asked for.
		if (!s_allFloors.TryGetValue(environment, out roomsForEnvironment)) {
			roomsForEnvironment = new Dictionary<int, FloorSpellLocation>();
			s_allFloors[environment] = roomsForEnvironment;
		}
		FloorSpellLocation floorSpellLocation;
		if (!roomsForEnvironment.TryGetValue(room, out floorSpellLocation)) {
			// The constructor takes room before environment, the reverse of this method's
			// parameter order.
			floorSpellLocation = new FloorSpellLocation(room, environment);
			roomsForEnvironment[room] = floorSpellLocation;
		}
		return floorSpellLocation;
	}
}
