/*
 * Holds the game's user-facing English text as static readonly string fields, which code reads by
 * class name without any instance even though the class derives from MonoBehaviour. Fields
 * containing {0} or {1} are composite format templates for string.Format, which fills placeholders
 * by argument index. The others are shown as they are. Because the fields are static readonly
 * rather than const, they are set once during type initialization and cannot serve as switch case
 * labels or attribute arguments.
 */
using UnityEngine;
using util;

/// <summary>
/// Only static fields are declared, so callers write StringsConstants.fieldName and never need a
/// component instance.
/// </summary>
public class StringsConstants : MonoBehaviour {

	/// <summary>
	/// Texts without braces can be displayed directly; string.Format would also return them
	/// unchanged because they contain no placeholders.
	/// </summary>
	public static readonly string restore = "Restore";
	public static readonly string newGame = "New Game";
	public static readonly string restoringMessage = "Restore Game";
	public static readonly string restoreDesc =  "Fish Adventure Seasons had been played on this device. Would you like to restore old progress?";
	public static readonly string changeCageSuccess = "Change tank success.";
	public static readonly string empty = string.Empty;

	public static readonly string ok = "Ok";
	public static readonly string quit = "Quit";
	public static readonly string restart = "Restart";
	public static readonly string cancel = "Cancel";
	public static readonly string exitGameMessage = "Are you sure you want to exit?";
	/// <summary>
	/// Arguments fill placeholders by index: string.Format(sellBirdMessage, "Clownfish", 120) gives
	/// "Are you sure You want to sell Clownfish for 120 coins?", while passing only one argument
	/// throws FormatException because index 1 has no value.
	/// </summary>
	public static readonly string sellBirdMessage =  "Are you sure You want to sell {0} for {1} coins?";
	public static readonly string sellItemMessage =  "Are you sure You want to sell this item for {0} coins?";

	/// <summary>
	/// One placeholder needs one argument, and string.Format ignores any extra ones; 15 gives
	/// "...skip goal for 15 seastars?".
	/// </summary>
	public static readonly string skipGoalMessage =  "Are you sure You want to skip goal for {0} seastars?";


	public static readonly string buyCage = "Buy";
	public static readonly string notNow = "No, thanks";	
	public static readonly string newCageMessage = "Are you sure you want to buy tank with {0} coins?";	
	/// <summary>
	/// With 12 this reads "You can buy this tank when you're on level 12."
	/// </summary>
	public static readonly string cantBuy = "You can buy this tank when you're on level {0}.";
	public static readonly string needCoins = "You need {0} coins.";
	public static readonly string needFeathers = "You need {0} seastars";	
	public static readonly string payFeather = "Are you sure to finish now for {0} seastars?";	
	public static readonly string payCoin = "Are you sure you want to pay {0} coins?";	
	
	public static readonly string friendsLimit = "You have reached friends limit";
	
	/// <summary>
	/// The \n escape splits the message into two lines, and the space after it starts the second
	/// line with a blank.
	/// </summary>
	public static readonly string breedCountLilitMore =  "You have more then {0} fish in one tank, \n sell or switch to another tank some fish and try again.";
	public static readonly string birdCountLimitEqual =  "You can't have more then {0} fish in one tank, \n sell or switch to another tank some fish and try again.";
	public static readonly string breeded = "Fish can't breed so often. Try later.";
	/// <summary>
	/// The two arguments are joined by one space in argument order, so ("x", "y") gives "There is
	/// no adult x y."
	/// </summary>
	public static readonly string thereIsNoGenderBird =  "There is no adult {0} {1}.";
	public static readonly string stickCount = "Can't sell. There must be at least 1 sticks.";
	public static readonly string stickCountForSwitch = "Can't switch tank. There must be at least 1 sticks.";
	public static readonly string stickCountForInventory = "Can't move to inventory. There must be at least 1 sticks.";
	public static readonly string levelUpTitle = "Level Up!";
	public static readonly string levelUpDesc =  "You reached a higher Level.";
	public static readonly string screenShot = "Nice Photo";
	public static readonly string hint = "Hint:";
	public static readonly string update = "Update";
	public static readonly string failure = "Failure";	
	public static readonly string success = "Success";
	
	public static readonly string gameExists = "Another game exists";
	public static readonly string gameExistsDecs =  "Another game already exists for this account. Choose which game you want to keep.";
	
	/// <summary>
	/// gameRestartBtnText, CLAN_LEVEL and FRIEND_LEVEL hold the same "Level {0}" text but are
	/// separate fields, so editing one leaves the others unchanged; 4 gives "Level 4".
	/// </summary>
	public static readonly string gameRestartBtnText =  "Level {0}"; 
	
	public static readonly string cleanCageDesc =  "Good Job! This tank is shiny and clean now! The fish will enjoy this.";	
	public static readonly string allCleanTitle = "ALL CLEAN";
	
	public static readonly string set = "SET";
	public static readonly string breedTitle =  "Expecting Baby Egg! ";
	/// <summary>
	/// Takes two names in order: {0} comes first in the sentence and {1} after "and"; the trailing
	/// space stays in the formatted result.
	/// </summary>
	public static readonly string breedNote =  "Your fish: {0} and {1} are now expecting a new baby fish! ";
	public static readonly string rewardNote = "You just completed {0} goal!";
	
	public static readonly string userRenameFailed = "Name exists.Try another name.";
	public static readonly string userRenameSuccess = "Rename success.";	
	
	public static readonly string removeFriend = "Are you sure? Remove friend {0}?";
	
	/// <summary>
	/// The line break falls mid-sentence after "can't", so the message is split across two lines.
	/// </summary>
	public static readonly string cantDragInFriendsCage = "Now you are in friend's tank, can't\ndrag friend' items.";
	public static readonly string cantSeeBirdsFriendsCage =  "Fish do not want to share their info with you.";
	
	public static readonly string  CURRENT = "CURRENT";
	public static readonly string FREE = "Free";
	/// <summary>
	/// UNLOCKS_AT has no placeholder and puts "Level" on a second line, so any number has to be
	/// placed separately; UNLOCKS_AT_LEVEL keeps it on one line, with 7 giving "Unlocks at Level
	/// 7".
	/// </summary>
	public static readonly string  UNLOCKS_AT = "Unlocks at \n Level";
	public static readonly string UNLOCKS_AT_LEVEL =  "Unlocks at Level {0}";
	public static readonly string UNLOCK = "UNLOCK";
	public static readonly string USE = "USE";
	/// <summary>
	/// With 250, CLUB_EXP gives "Club Exp 250" and ADDED_CLUB_EXPS gives "just added 250 club
	/// exps", which starts in lowercase.
	/// </summary>
	public static readonly string CLUB_EXP = "Club Exp {0}";
	public static readonly string ADDED_CLUB_EXPS =  "just added {0} club exps";
	
	public static readonly string NEW = "New";
	
	/// <summary>
	/// Field names here need not match their text: BIRDS holds "FISH", written in capitals unlike
	/// its neighbours.
	/// </summary>
	public static readonly string BIRDS = "FISH";
	public static readonly string DECORATIONS = "Decorations";
	public static readonly string ACCESSORIES = "Accessories";
	public static readonly string THEME = "Themes";
	public static readonly string INVENTORY = "Inventory";
	
	public static readonly string JSON_ERROR = "Something went wrong. Please restart the game.";
	
	
	/// <summary>
	/// The \n puts the question on two lines; 30 gives "Do you want to " followed by "unlock by 30
	/// seastars?".
	/// </summary>
	public static readonly string UNLOCK_GOOD =  "Do you want to \nunlock by {0} seastars?";
	public static readonly string INSTANT_GROW = "Successfully grown";
	public static readonly string HATCH_SUCCESSFUL = "Successfully hatched";
	public static readonly string INSTANT_GROW_CONFIRM =  "Are you sure you want to grow this fish for {0} seastars?";
	
	/// <summary>
	/// Ends with a space and has no placeholder, so text appended to it stays separated: appending
	/// "2h" gives "...again in 2h".
	/// </summary>
	public static readonly string cantPutGift = "You can put a gift\nagain in ";
	
	public static readonly string  haveNoGifts = "Your friends have not yet put mystery gifts in your Gifts Area";
	public static readonly string friendsCageWarning = "Shop is not available in friend's tank";
	public static readonly string instantClaimGift = "Are you sure to pay {0} seastars to early claim your mystery gift ?";
	public static readonly string giftMessage =  "Message from {0}";
	
	public static readonly string NO_NETWORK = "No network connection. Please connect to the internet and try again.";
	
	/// <summary>
	/// Kept as a string, so code holding a numeric id must convert one side before comparing it
	/// with this value.
	/// </summary>
	public static readonly string GIFT_BOX_ID =  "419";
	
	/// <summary>
	/// claimGift and claimGiftInventory each take one argument, inserted after "You got"; "a
	/// Clownfish" gives "Congratulations!! You got a Clownfish from your mystery gift."
	/// </summary>
	public static readonly string claimGift =  "Congratulations!! You got {0} from your mystery gift.";
	public static readonly string claimGiftInventory =  "You got {0} from your mystery gift.You don't have enough space in this tank. It has been placed in Inventory";
	
	public static readonly string HAVE_NOT_MONEY = "You have not enough money";
	public static readonly string HAVE_NOT_MONEY_FEEDER = "You don't have enough money to fill feeder";
	
	public static readonly string RATING_NOTE = "If you like Fish Adventure Seasons, please rate us";
	
	
	/// <summary>
	/// The two arguments sit side by side with one space between them, so (40, "coins") gives "It
	/// will cost you 40 coins to apply."
	/// </summary>
	public static readonly string breed_elixir = "You have selected elixir. It will cost you {0} {1} to apply.";	
	public static readonly string selectBirdsToBreed = "Please select fish to breed!";
	public static readonly string elixir_description = "Select elixir to add crazy effect.";	
	
	public static readonly string MY_CLAN = "My Club";
	public static readonly string CLAN_TYPE = "Club Type";
	
	public static readonly string CREATED_CLAN = "Club was successfully created";
	public static readonly string EDITED_CLAN = "Club successfully edited";
	public static readonly string CLAN = "Club";
	public static readonly string CHAT = "Chat";
	public static readonly string PLZ_INPUT_TXT = "Please type first letters of the Club you want to search";
	
	public static readonly string PLZ_INPIT_TXTY_SMALL_DEVICE = "Please type first letters of  the Club you want to search";
	
	/// <summary>
	/// The four \n escapes split the text into five lines, and the spaces beside them become
	/// leading or trailing blanks on those lines.
	/// </summary>
	public static readonly string EMPTY_CLAN_MESSAGE = "Join or create \n a Club \n and communicate\n with players  \n all over the world";
	
	public static readonly string CLAN_CHAT = "Chat";
	
	/// <summary>
	/// Made of a single placeholder, so string.Format returns the argument's text alone: "Reef"
	/// gives "Reef".
	/// </summary>
	public static readonly string CL_NAME = "{0}";
	

	public static readonly string CLAN_LEVEL = "Level {0}";

	/// <summary>
	/// CLAN_IS_FULL and CLAN_BUILDING_IS_FULL share their text but are independent fields.
	/// </summary>
	public static readonly string CLAN_IS_FULL = "Club is full";
	
	public static readonly string CLAN_BUILDING_IS_FULL = "Club is full";
	
	/// <summary>
	/// LOW_LEVEL and REQUIRED_INVITE_LEVEL both take a level number: 10 gives "You need to reach
	/// level 10 to join this clan".
	/// </summary>
	public static readonly string LOW_LEVEL = "You need to reach level {0} to join this clan";
	
	public static readonly string REQUIRED_INVITE_LEVEL =  "To accept this invitation you need at least {0} level";
	
	/// <summary>
	/// The search text goes in {0}: "Reef" gives "Displaying search results for Reef", or through
	/// NO_RESULT, "No results for Reef".
	/// </summary>
	public static readonly string DISPLAY_RESLTS = "Displaying search results for {0}";
	
	public static readonly string NO_RESULT = "No results for {0}";
	
	public static readonly string CANT_LEAVE_MESSAGE = "You can`t leave from your Club while there are other members";
	
	public static readonly string LEAVE_CLAN_TITLE = "Are you sure you want to leave your Club?";
	
	public static readonly string NO_CLAN_MESSAGE = "Club doesn't exist anymore";
	
	public static readonly string JOIN_CLAN_TITLE = "Are you sure you want to join this Club?";
	
	public static readonly string SEARCH_ROOM = "Search Club by name";
	
	public static readonly string CREATE_CLAN = "Create";
	public static readonly string JOIN_CLAN = "Join";
	public static readonly string LEAVE_CLAN = "Leave";
	
	public static readonly string SEARCH_CLAN = string.Empty;
	public static readonly string REQUIRED_FIELD = "Search";
	public static readonly string JOIN = "*";
	
	public static readonly string EDIT = "Edit";
	public static readonly string LEAVE = "Edit";
	public static readonly string PROMOTE_TO_ELDER = "Make Co-Owner";
	public static readonly string DEMOTE_TO_MEMBER = "Demote To Member";
	public static readonly string KICK_OUT = "Kick Out";
	
	public static readonly string CLAN_NAME = "Club Name";
	public static readonly string CLAN_SYMBOL = "Club Symbol";
	public static readonly string BROWSE = "Browse";
	public static readonly string CLAN_DESCRIPTION = "Description";
	public static readonly string SEND_MESSAGE = "Send";
	public static readonly string AGO = "ago";
	public static readonly string CO_OWNER = "co-owner";
	
	
	/// <summary>
	/// Ends with a space, so text appended to it stays separated from "now".
	/// </summary>
	public static readonly string JUST_NOW = "Just now ";
	/// <summary>
	/// The _BY templates start in lowercase with the verb and take the affected member as {0},
	/// leaving the acting member to be written before them. The others put {0} first, as in
	/// "promoted Diver" versus "Diver was promoted".
	/// </summary>
	public static readonly string WAS_PROMOTED_BY = "promoted {0}";
	public static readonly string WAS_PROMOTED = "{0} was promoted";
	public static readonly string WAS_DEMOTED_BY = "demoted {0}";
	public static readonly string WAS_DEMOTED = "{0} was demoted";
	public static readonly string WAS_KICKED_OUY_BY = "kicked out {0}";
	public static readonly string WAS_KICKED_OUT = "{0} was kicked out";
	/// <summary>
	/// JOINED_CLAN and HAS_LEFT_CLAN have no placeholder and begin in lowercase, so a name has to
	/// be written in front of them.
	/// </summary>
	public static readonly string JOINED_CLAN = "joined the Club";
	public static readonly string HAS_LEFT_CLAN = "has left the Club";
	/// <summary>
	/// The amount 100 is part of the text and only the name is substituted: "Diver" gives "Diver
	/// has donated 100 coins".
	/// </summary>
	public static readonly string HAS_DONATED_CONS = "{0} has donated 100 coins";
	
	/// <summary>
	/// These confirmations keep a space before the question mark, giving "Are you sure you want to
	/// promote Diver ?".
	/// </summary>
	public static readonly string SURE_TO_PROMOTE = "Are you sure you want to promote {0} ?";
	public static readonly string SURE_TO_DEMOTE =  "Are you sure you want to demote {0} ?";
	public static readonly string SURE_TO_KICK_OUT =  "Are you sure you want to kick out {0} ?";
	
	
	public static readonly string STICKER_PURCHASE_MESSAGE = "The stickers pack was successfully purchased";
	
	public static readonly string UNLOCK_STICKER_PACK =  "Do you want to unlock this pack for {0} diamonds?";
	
	
	public static readonly string CLAN_NAME_RUQUIRED = "Club name and description are required";
	public static readonly string SEARCH_HINT = "Please type first of the Club you want to search";
	public static readonly string NO_CHAT_ROOM_RESULT = "No Clubs were found";
	
	public static readonly string CLAN_NAME_HINT = "You can type here";
	
	public static readonly string SURE_TO_BAN =  "Are you sure you want to bann {0} ?";
	public static readonly string WAS_BANNED_BY = "banned {0}";
	public static readonly string WAS_BANNED = "{0} was banned";
	public static readonly string HAVE_BEEN_BANNED = "You have been banned by the club";
	
	
	public static readonly string SURE_TO_INVITE =  "Are you sure you want to invite {0} to your clan?";
	
	public static readonly string SURE_TO_CONFIRM = "Are you sure you want to accept this invitation?";
	public static readonly string SURE_TO_REJECT = "Are you sure you want to reject this invitation?";
	
	public static readonly string ALREADY_MEMBER = "Leave your clan to accept this invitation";
	
	
	public static readonly string SUCCESSFULLY_MOVED = "Successfully moved";
	public static readonly string SUCCESSFULLY_MOVED_TO = "Successfully moved to Inventory";
	public static readonly string SUCCESSFULLY_SOLD = "Successfully sold";
	
	public static readonly string MOVE_TO_CAGE_BUTTON = "Move";
	public static readonly string SELL_BUTTON = "Sell";
	
	public static readonly string NO_SPACE_CAGE_AND_INVENTORY = "There is no space in Your tank and Inventory.Please free some space or sell this fish";
	public static readonly string INVENTORY_LIMITATION = "Your Inventory is full.Please sell or switch to another tank";
	/// <summary>
	/// With 8 this reads "You can't have more then 8 fish in this tank"; birdCountLimitEqual above
	/// fills the same kind of number into a longer two-line message.
	/// </summary>
	public static readonly string CAGE_LIMITATION = "You can't have more then {0} fish in this tank";
	
	
	public static readonly string NO_ITEMS_SHOP = "There are no items in this category";
	
	public static readonly string CANT_BREED_OFTEN = "You can't breed this fish so often";
	public static readonly string CANT_BREED_HUNGER = "Fish is hungry to breed";
	public static readonly string CANT_BREED_BABY = "Baby fish can`t breed";
	
	public static readonly string SUCCESSFULLY_BOUGHT = "Successfully bought";
	
	public static readonly string FRIEND_LEVEL = "Level {0}";
	
	public static readonly string OTHER_CAGE = "Other tank";
	
	public static readonly string MOVE_BIRD = "Do you want to move the fish to inventory or to other tank?";
	public static readonly string MOVE_ITEM = "Do you want to move this item to inventory or to other tank?";
	
	
	/// <summary>
	/// Name first, price second: ("Clownfish", 60) gives "Do you want to sell Clownfish for 60
	/// coins or move to tank?".
	/// </summary>
	public static readonly string INVENTORY_SELL_OR_MOVE_DESC = "Do you want to sell {0} for {1} coins or move to tank?";
	public static readonly string INVENTORY_SELL_OR_MOVE_TITLE = "Sell or Move to tank";
	
	
	public static readonly string INSTANT_BREED_TITLE = "Get next breed";
	public static readonly string INSTANT_BREED = "Are you sure you want to get next breed now?";
	
	
	public static readonly string CANT_SELL_TEEN = "Sorry you can't sell teen fish";
	public static readonly string CANT_SELL_EGG = "Sorry you can't sell egg fish";
	public static readonly string CANT_MOVE_TEEN = "Sorry you can't move teen fish";
	
	/// <summary>
	/// The dialog variants put the formatted {0} on a second line after a space, while
	/// NEXT_BREED_TEXT and GROWS_TEXT below hold only the label.
	/// </summary>
	public static readonly string NEXT_BREED_DIALOG_TEXT =  "Next Breed in:\n {0}";
	public static readonly string GROWS_DIALOG_TEXT =  "Grows in:\n {0}";
	
	public static readonly string NEXT_BREED_TEXT = "Next Breed in:";
	public static readonly string GROWS_TEXT = "Grows in:";
	
	public static readonly string FEATURED = "Featured";
	
	/// <summary>
	/// Wraps its one argument in [u] and [/u] tags: "Terms" gives "[u]Terms[/u]".
	/// </summary>
	public static readonly string UNDERLINED_TEXT = "[u]{0}[/u]";
	/// <summary>
	/// Takes two numbers in order: (3, 10) gives "Capacity 3/10".
	/// </summary>
	public static readonly string CAPACITY = "Capacity {0}/{1}";
	
	public static readonly string orderCageSuccess =	"First tank set successfully";
	public static readonly string orderCageDialogTitle = "Set as the first tank";
	public static readonly string orderCageDialogDesc = "Do you want to set the selected tank as your first tank?";
	
	public static readonly string AVAILABLE_IN = "Available in: {0}";
	public static readonly string EGG_HATCHED_NOTIFICATION_TITLE = "A baby {0} just hatched!";
	/// <summary>
	/// The # is literal text, not a format code, so 2 gives "Check tank #2 to take care of it.";
	/// EGG_HATCHED_NOTIFICATION_TITLE likewise takes one argument.
	/// </summary>
	public static readonly string EGG_HATCHED_NOTIFICATION_TEXT = "Check tank #{0} to take care of it.";
	
	
	public static readonly string LOGIN_PROGRESS = "Login to save your game progress";	
	
	
	public static readonly string GAME_SAVED = "Game successfully saved";
	
	
	
	public static readonly string NO_VIDEO_AVAILABLE = "There are no available videos. Try later.";
	
}
