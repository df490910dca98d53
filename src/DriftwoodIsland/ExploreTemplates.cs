/*
 * Builds and maintains the wants tied to friend explores. GenerateFriendExplore creates an explore
 * from an XML template under an id from GenerateId, unlocks it, adds it to the Collection, marks
 * its memory with "v1" and registers its nine wants. UpdateFriendExplore handles explores that are
 * already loaded: an explore that is not a FriendExplore and lacks the "v1" marker has its wants
 * removed and nine keys locked before it is marked, and every explore then has its wants
 * registered. The wants form three chains of three steps (gifts, bee box parts and fights), and
 * each is formatted from an XML template with the explore id.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

namespace DriftwoodIsland{

	public static class ExploreTemplates {

		/// <summary>
		/// The cleanup and the registration both derive want ids from explore.Id, so the ids
		/// removed here match the ones registered below, e.g. id "explore_social_2_abc" gives
		/// "create_gift_one_explore_social_2_abc".
		/// </summary>
		public static void UpdateFriendExplore(Explore explore){

			string id = explore.Id;

			// FriendExplore instances skip the cleanup. A null Memory counts as unmarked, and the
			// null test comes first so Contains is never called on null.
			if (explore is FriendExplore == false) {

				//Update 08.03.2016
				if (explore.Memory == null || explore.Memory.Contains("v1") == false){

					Want want;

					// A lookup returns null when that want was never added, and then there is
					// nothing to remove.
					want = Collection.GetObject<Want>(string.Format ("create_gift_one_{0}", id));

					if (want != null) {
						Collection.RemoveWant(want);
					}

					want = Collection.GetObject<Want>(string.Format ("create_gift_two_{0}", id));

					if (want != null) {
						Collection.RemoveWant(want);
					}

					want = Collection.GetObject<Want>(string.Format ("create_gift_three_{0}", id));

					if (want != null) {
						Collection.RemoveWant(want);
					}

					want = Collection.GetObject<Want>(string.Format ("create_drone_{0}", id));

					if (want != null) {
						Collection.RemoveWant(want);
					}

					want = Collection.GetObject<Want>(string.Format ("create_king_{0}", id));

					if (want != null) {
						Collection.RemoveWant(want);
					}

					want = Collection.GetObject<Want>(string.Format ("create_queen_{0}", id));

					if (want != null) {
						Collection.RemoveWant(want);
					}

					want = Collection.GetObject<Want>(string.Format ("create_fight_one_{0}", id));

					if (want != null) {
						Collection.RemoveWant(want);
					}

					want = Collection.GetObject<Want>(string.Format ("create_fight_two_{0}", id));

					if (want != null) {
						Collection.RemoveWant(want);
					}

					want = Collection.GetObject<Want>(string.Format ("create_fight_three_{0}", id));

					if (want != null) {
						Collection.RemoveWant(want);
					}

					//Gift 1
					Collection.GetObject<Key>("key_gift_1").Lock();

					//Gift 2
					Collection.GetObject<Key>("key_gift_2").Lock();

					//Gift 3
					Collection.GetObject<Key>("key_gift_3").Lock();

					//Drone
					Collection.GetObject<Key>("key_drone").Lock();

					//King
					Collection.GetObject<Key>("key_king").Lock();

					//Queen
					Collection.GetObject<Key>("key_queen").Lock();

					//Fight 1
					Collection.GetObject<Key>("key_fight_1").Lock();

					//Fight 2
					Collection.GetObject<Key>("key_fight_2").Lock();

					//Fight 3
					Collection.GetObject<Key>("key_fight_3").Lock();

					// Memory is replaced rather than appended to, so any earlier entries are
					// dropped; the "v1" marker stops this block from running again for the same
					// explore.
					explore.Memory = new List<string>();
					explore.Memory.Add("v1");
				}
			}

			//When we load the all the things that we live during developement laying around we have to make sure we have registered all the wants for the explore correctly.
			RegisterFriendExploreWants(explore);
		}

		/// <summary>
		/// Formats nine want templates with the explore id as {0} and parses each through the
		/// Collection factory. All nine are added only after every one has parsed, so a parse that
		/// throws leaves none of them added. Each template lists the explore id under trigger and
		/// under locationProgress.
		/// </summary>
		public static void RegisterFriendExploreWants(Explore explore){
			
			string id = explore.Id;

			//Gift 1
			string giftOneTemplate = @"<want id=""create_gift_one_{0}"">
					<trigger>
						<one id=""{0}""/>
					</trigger>
					<check>
						<locationProgress equal=""0.1"" more=""0.1"">
							<one id=""{0}""/>
						</locationProgress>
						<locked>
							<one id=""key_gift_1"" />
						</locked>
						<noMemory id=""{0}"" >
							<one id=""key_gift_1"" />	
							<one id=""key_gift_2"" />	
							<one id=""key_gift_3"" />				
						</noMemory>
					</check>
					<gain>
					<addMemory id=""{0}"">
						<one id=""key_gift_1""/>
					</addMemory>
					<story id=""story_friend_gift_1""/>
					</gain>
					</want>";

			// Gift chain: each step lists the earlier gift keys under unlocked and its own key
			// under locked. Each step's gain adds its own key to the explore's memory, and that
			// key is one of the ids all three steps list under noMemory. All three steps use 0.1
			// for locationProgress.
			XmlReader giftOneReader = Collection.Factory.CreateXMLReader( string.Format( giftOneTemplate, id ));
			Want giftOne = Collection.Factory.CreateWant(giftOneReader);

			//Gift 2
			string giftTwoTemplate = @"<want id=""create_gift_two_{0}"">
						<trigger>
						<one id=""{0}""/>
						</trigger>
						<check>
							<locationProgress equal=""0.1"" more=""0.1"">
							<one id=""{0}""/>
							</locationProgress>
							<unlocked>
								<one id=""key_gift_1"" />
							</unlocked>
							<locked>
							<one id=""key_gift_2"" />
							</locked>
							<noMemory id=""{0}"" >
								<one id=""key_gift_1"" />	
								<one id=""key_gift_2"" />	
								<one id=""key_gift_3"" />				
							</noMemory>
						</check>
						<gain>
						<addMemory id=""{0}"">
							<one id=""key_gift_2""/>
						</addMemory>
						<story id=""story_friend_gift_2""/>
						</gain>
						</want>";

			XmlReader giftTwoReader = Collection.Factory.CreateXMLReader( string.Format( giftTwoTemplate, id ));
			Want giftTwo = Collection.Factory.CreateWant(giftTwoReader);

			//Gift 3
			string giftThreeTemplate = @"<want id=""create_gift_three_{0}"">
						<trigger>
						<one id=""{0}""/>
						</trigger>
						<check>
							<locationProgress equal=""0.1"" more=""0.1"">
							<one id=""{0}""/>
							</locationProgress>
							<unlocked>
								<one id=""key_gift_1"" />
								<one id=""key_gift_2"" />
							</unlocked>
							<locked>
							<one id=""key_gift_3"" />
							</locked>
							<noMemory id=""{0}"" >
								<one id=""key_gift_1"" />	
								<one id=""key_gift_2"" />	
								<one id=""key_gift_3"" />				
							</noMemory>
						</check>
						<gain>
						<addMemory id=""{0}"">
							<one id=""key_gift_3""/>
						</addMemory>
						<story id=""story_friend_gift_3""/>
						</gain>
						</want>";

			XmlReader giftThreeReader = Collection.Factory.CreateXMLReader( string.Format( giftThreeTemplate, id ));
			Want giftThree = Collection.Factory.CreateWant(giftThreeReader);

			//Drone
			string bee1Template = @"<want id=""create_drone_{0}"">
					<trigger>
					<one id=""{0}""/>
					</trigger>
					<check>
					<locationProgress equal=""0.3"" more=""0.3"">
					<one id=""{0}""/>
					</locationProgress>
					<locked>
					<one id=""key_drone"" />
					</locked>
					<noMemory id=""{0}"" >
						<one id=""key_drone"" />	
						<one id=""key_king"" />
						<one id=""key_queen"" />			
					</noMemory>
					</check>
					<gain>
					<addMemory id=""{0}"">
						<one id=""key_drone""/>
					</addMemory>
					<story id=""story_bee_box_part_1""/>
					</gain>
					</want>";

			// The bee box chain has the same shape with key_drone, key_king and key_queen; the
			// drone and king templates use 0.3 for locationProgress, and the queen template uses
			// 0.1.
			XmlReader bee1Reader = Collection.Factory.CreateXMLReader( string.Format( bee1Template, id ));
			Want bee1 = Collection.Factory.CreateWant(bee1Reader);

			//King
			string bee2Template = @"<want id=""create_king_{0}"">
						<trigger>
						<one id=""{0}""/>
						</trigger>
						<check>

						<locationProgress equal=""0.3"" more=""0.3"">
							<one id=""{0}""/>
						</locationProgress>
						<unlocked>
							<one id=""key_drone"" />	
						</unlocked>
						<locked>
							<one id=""key_king"" />
						</locked>

						<noMemory id=""{0}"" >
							<one id=""key_drone"" />	
							<one id=""key_king"" />
							<one id=""key_queen"" />		
						</noMemory>
					
						</check>
						<gain>
						<addMemory id=""{0}"">
							<one id=""key_king""/>
						</addMemory>
						<story id=""story_bee_box_part_2""/>
						</gain>
						</want>";

			XmlReader bee2Reader = Collection.Factory.CreateXMLReader( string.Format( bee2Template, id ));
			Want bee2 = Collection.Factory.CreateWant(bee2Reader);

			//Queen
			string bee3Template = @"<want id=""create_queen_{0}"">
						<trigger>
						<one id=""{0}""/>
						</trigger>
						<check>
						<locationProgress equal=""0.1"" more=""0.1"">
						<one id=""{0}""/>
						</locationProgress>
						<unlocked>
							<one id=""key_drone"" />	
							<one id=""key_king"" />
						</unlocked>
						<locked>
							<one id=""key_queen"" />
						</locked>
						<noMemory id=""{0}"" >
							<one id=""key_drone"" />	
							<one id=""key_king"" />
							<one id=""key_queen"" />		
						</noMemory>
						</check>
						<gain>
						<addMemory id=""{0}"">
							<one id=""key_queen""/>
						</addMemory>
						<story id=""story_bee_box_part_3""/>
						</gain>
						</want>";

			XmlReader bee3Reader = Collection.Factory.CreateXMLReader( string.Format( bee3Template, id ));
			Want bee3 = Collection.Factory.CreateWant(bee3Reader);

			//Fight 1
			string fightOneTemplate = @"<want id=""create_fight_one_{0}"">
							<trigger>
							<one id=""{0}""/>
							</trigger>
							<check>
							<locationProgress equal=""0.99"" more=""0.99"">
							<one id=""{0}""/>
							</locationProgress>
							<locked>
							<one id=""key_fight_1"" />
							</locked>
							<noMemory id=""{0}"" >
								<one id=""key_fight_1"" />	
								<one id=""key_fight_2"" />
								<one id=""key_fight_3"" />			
							</noMemory>
							</check>
							<gain>
							<addMemory id=""{0}"">
								<one id=""key_fight_1""/>
							</addMemory>
							<story id=""story_friend_fight_1""/>
							</gain>
							</want>
						";

			// The fight chain repeats the shape with key_fight_1 to key_fight_3, all at 0.99 for
			// locationProgress.
			XmlReader fightOneReader = Collection.Factory.CreateXMLReader( string.Format( fightOneTemplate, id ));
			Want fightOne = Collection.Factory.CreateWant(fightOneReader);

			//Fight 2
			string fightTwoTemplate = @"<want id=""create_fight_two_{0}"">
								<trigger>
								<one id=""{0}""/>
								</trigger>
								<check>
								<locationProgress equal=""0.99"" more=""0.99"">
								<one id=""{0}""/>
								</locationProgress>
								<unlocked>
								<one id=""key_fight_1"" />
								</unlocked>
								<locked>
								<one id=""key_fight_2"" />
								</locked>
								<noMemory id=""{0}"" >
									<one id=""key_fight_1"" />	
									<one id=""key_fight_2"" />
									<one id=""key_fight_3"" />			
								</noMemory>
								</check>
								<gain>
								<addMemory id=""{0}"">
									<one id=""key_fight_2""/>
								</addMemory>
								<story id=""story_friend_fight_2""/>
								</gain>
								</want>";

			XmlReader fightTwoReader = Collection.Factory.CreateXMLReader( string.Format( fightTwoTemplate, id ));
			Want fightTwo = Collection.Factory.CreateWant(fightTwoReader);

			//Fight 3
			string fightThreeTemplate = @"<want id=""create_fight_three_{0}"">
								<trigger>
								<one id=""{0}""/>
								</trigger>
								<check>
								<locationProgress equal=""0.99"" more=""0.99"">
								<one id=""{0}""/>
								</locationProgress>
								<unlocked>
								<one id=""key_fight_1"" />
								<one id=""key_fight_2"" />
								</unlocked>
								<locked>
								<one id=""key_fight_3"" />
								</locked>
								<noMemory id=""{0}"" >
									<one id=""key_fight_1"" />	
									<one id=""key_fight_2"" />
									<one id=""key_fight_3"" />			
								</noMemory>
								</check>
								<gain>
								<addMemory id=""{0}"">
									<one id=""key_fight_3"" />
								</addMemory>
								<story id=""story_friend_fight_3""/>
								</gain>
								</want>";

			// Every template passes through string.Format, so {0} must be the only brace pair in
			// it; a literal brace added to the XML would make string.Format throw.
			XmlReader fightThreeReader = Collection.Factory.CreateXMLReader( string.Format( fightThreeTemplate, id ));
			Want fightThree = Collection.Factory.CreateWant(fightThreeReader);

			Collection.AddWant(giftOne);
			Collection.AddWant(giftTwo);
			Collection.AddWant(giftThree);

			Collection.AddWant(bee2);
			Collection.AddWant(bee1);
			Collection.AddWant(bee3);

			Collection.AddWant(fightOne);
			Collection.AddWant(fightTwo);
			Collection.AddWant(fightThree);

		}

		/// <summary>
		/// The id from GenerateId and the title text from Localization.Get(156) are inserted into
		/// the XML template through string.Format.
		/// </summary>
		public static void GenerateFriendExplore(FriendConnection friendConnection){

			string id = GenerateId(friendConnection);

			string template = string.Format(@"
			<explore id=""{0}"">
				<iconInfo>
					<icon id=""explore_sea""/>
					<groupIcon id=""icons_explore_sys""/>
				</iconInfo>
				<descriptionInfo>
					<title i18n=""156"">{1}</title>
					<description></description>
				</descriptionInfo>
				<discover>
					<amount max=""1000""/>
					<duration hours=""1""/>
				</discover>
			</explore>", id, Localization.Get(156) );

			XmlReader reader = Collection.Factory.CreateXMLReader(template);
			// Because it is built as a FriendExplore, UpdateFriendExplore later skips the cleanup
			// block for it and only re-registers its wants.
			FriendExplore explore =  Collection.Factory.CreateFriendExplore(reader);

			explore.Generated = "friend";

			explore.Unlock();

			Collection.AddObject(explore);

			// The "v1" marker matches the one UpdateFriendExplore checks, and the wants are
			// registered right away under the same id the explore was added with.
			explore.Memory = new List<string>();
			explore.Memory.Add("v1");

			RegisterFriendExploreWants(explore);
		}

		/// <summary>
		/// The placeholders take the arguments in reverse order, with the connection type's integer
		/// value first, e.g. connection cast to 2 and connectionId "abc" give
		/// "explore_social_2_abc".
		/// </summary>
		public static string GenerateId(FriendConnection friendConnection){
			return string.Format("explore_social_{1}_{0}", friendConnection.connectionId, (int)friendConnection.connection);
		}

	}
}
