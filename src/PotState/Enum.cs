/*
 * Empty, Full and Current pot states; Active aliases Full and Inactive aliases Empty.
 */
using System;

namespace PotState {
	enum Enum {
		Empty,
		Full,
		Current,

		Active = Full,
		Inactive = Empty,
	};
}
