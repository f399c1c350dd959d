/*
 * Parse object of class "Team" exposing the team name, moves found per player, board index, member
 * count and member list. The getters convert loosely typed stored values: numbers arrive as long
 * and are cast to int, and the member list arrives as a list of objects. The member list leaves
 * out the signed-in user, while the moves dictionary still includes that user.
 */
using Parse;
using System.Collections.Generic;
using System.Linq;
using System.Text;

[ParseClassName("Team")]
public class TeamModel : ParseObject
{
    [ParseFieldName("teamName")]
    public string TeamName
    {
        get { return GetProperty<string>("TeamName"); }
        set { SetProperty<string>(value, "TeamName"); }
    }

    [ParseFieldName("movesFound")]
    public Dictionary<string, int> MovesFound
    {
        get
        {
            // Values are cast through long to int, so 42L becomes 42; a new dictionary is built on
            // every read, so changes made to the result do not reach the stored object.
            Dictionary<string, object> modelMovesFound = (Dictionary<string, object>)GetProperty<object>("MovesFound");

            return modelMovesFound == null ? null :
                modelMovesFound.ToDictionary(k => k.Key, k => (int)(long)k.Value);
        }
        set { SetProperty<object>(value, "MovesFound"); }
    }

    [ParseFieldName("boardIndex")]
    public int BoardIndex
    {
        get { return GetProperty<int>("BoardIndex"); }
        set { SetProperty<int>(value, "BoardIndex"); }
    }

    [ParseFieldName("numberOfMembers")]
    public int NumberOfMembers
    {
        get { return GetProperty<int>("NumberOfMembers"); }
        set { SetProperty<int>(value, "NumberOfMembers"); }
    }

    [ParseFieldName("allTeamMembersList")]
    public List<ParseUser> AllTeamMembersList
    {
        get
        {
            var teamMembers = GetProperty<List<object>>("AllTeamMembersList");

            if (teamMembers != null)
            {
                var filteredMembers = teamMembers.ConvertAll((object o) => (ParseUser)o);
                // Drops the signed-in user by ObjectId, which requires ParseUser.CurrentUser to be
                // set.
                filteredMembers.RemoveAll((ParseUser pu) => pu.ObjectId == ParseUser.CurrentUser.ObjectId);
                return filteredMembers;
            }

            return null;
        }   
        set { SetProperty<List<ParseUser>>(value, "AllTeamMembersList"); }
    }

    // This includes the current player.
    public int GetMovesFoundByPlayer(PlayerRemoteModel prm)
    {
        // Returns 0 for a player with no ObjectId or no entry; every MovesFound access rebuilds
        // the dictionary, so this can build it up to three times.
        if (!string.IsNullOrEmpty(prm.ObjectId) && MovesFound != null && MovesFound.ContainsKey(prm.ObjectId))
            return MovesFound[prm.ObjectId];

        return 0;
    }

    public int GetMovesContributedForToday()
    {
        // Sums every entry, the current player's included; the total is 0 when there is no data.
        int total = 0;
        if (MovesFound != null)
        {
            foreach (int moves in MovesFound.Values)
            {
                total += moves;
            }
        }

        return total;
    }

    public override string ToString()
    {
        StringBuilder allMembers = new StringBuilder();

        // Names come from each member's "remoteModel" value, or "Unknown" when it is missing; the
        // list leaves out the current user, so a team containing only them prints "[]".
        if (AllTeamMembersList != null)
        {
            allMembers.Append("[");

            for (int i = 0; i < AllTeamMembersList.Count; i++)
            {
                ParseUser pu = AllTeamMembersList[i];

                PlayerRemoteModel prm = null;

                if (pu.TryGetValue<PlayerRemoteModel>("remoteModel", out prm))
                {
                    allMembers.Append(prm.PlayerName);
                }
                else
                {
                    allMembers.Append("Unknown");
                }

                if(i < AllTeamMembersList.Count -1)
                {
                    allMembers.Append(", ");
                }
            }

            allMembers.Append("]");
        }
        else
        {
            allMembers.Append("None");
        }

        return string.Format("[TeamModel: TeamName={0}, MovesFound={1}, BoardIndex={2}, NumberOfMembers={3}, AllTeamMembersList={4}]",
                      TeamName, MovesFound, BoardIndex, NumberOfMembers, allMembers.ToString());
    }
}
