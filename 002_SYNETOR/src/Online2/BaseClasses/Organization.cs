/*
 * An organization as the server pushes it, with its skins. Its operations run on the server.
 */
using System.Collections.Generic;
using SYNETOR.Online2.DTO;
using SYNETOR.Online2.Interfaces;

namespace SYNETOR.Online2.BaseClasses {
    public class Organization : IOrganization {
        public string Name { get; set; }
        public bool Inactive { get; set; }
        public string ContactNumber { get; set; }
        public string ContactEmail { get; set; }
        public int UsageLicensesAvailable { get; set; }
        public int UsageLicensesTotal { get; set; }
        /// <summary>
        /// Keys are InstanceIDs, which InstanceIDConverter writes as one string each (the ID, then
        /// '|' and the alias when there is one), so this map can be a JSON object. Lookups compare
        /// IDs alone, so a key with or without its alias finds the same entry.
        /// </summary>
        public IDictionary<InstanceID<ITournament>, int> UsageLicenseMap { get; set; }
        /// <summary>
        /// Holds IDs only. To reach a listed player, build a SYNETORProxy&lt;IPlayer&gt; from the
        /// entry and send requests through it.
        /// </summary>
        public IList<InstanceID<IPlayer>> Managers { get; set; }
        public IList<InstanceID<IPlayer>> Organizers { get; set; }
        public IList<InstanceID<IPlayer>> Directors { get; set; }
        public IList<InstanceID<ITournament>> ActiveTournaments { get; set; }
        /// <summary>
        /// Each skin map is keyed by a string, the same type the Set and Delete methods for that
        /// skin take as skinName. Each value pairs a CheckSum with an ImageURL.
        /// </summary>
        public IDictionary<string, ImageDTO> LogoSkins { get; set; }
        public IDictionary<string, ImageDTO> FloorSkins { get; set; }
        public IDictionary<string, ImageDTO> TableSkins { get; set; }
        public IDictionary<string, ImageDTO> CardBackSkins { get; set; }
        public IDictionary<string, ImageDTO> CardFrontSkins { get; set; }
        /// <summary>
        /// Every method from here down throws whatever ServerSide.Only() returns, so calling one on
        /// this object fails at once. A client calls it through
        /// SYNETORProxy&lt;IOrganization&gt;.Call instead, which builds a MethodCallRequest from
        /// the method's name, its declaring type's name and the argument values. Being virtual,
        /// these methods can be overridden by a subclass.
        /// </summary>
        public virtual InstanceID<ITournament> CreateAITournament(string name, InstanceID<IGame> game) => throw ServerSide.Only();
        public virtual InstanceID<ITournament> CreateTournament(string name, InstanceID<IGame> game) => throw ServerSide.Only();
        /// <summary>
        /// The proxy reads the count by compiling and invoking the argument expression when it
        /// builds the request. A variable passed here is captured at that moment, and later changes
        /// to it do not reach the request.
        /// </summary>
        public virtual InstanceID<IOrganization> AddUsageLicenses(int count) => throw ServerSide.Only();
        public virtual IList<InstanceID<ITournament>> GetEditableTournaments() => throw ServerSide.Only();
        public virtual IList<InstanceID<ITournament>> GetManageableTournaments() => throw ServerSide.Only();
        public virtual IList<InstanceID<ITournament>> GetAllManageableTournaments() => throw ServerSide.Only();
        public virtual IList<InstanceID<ITournament>> GetRestorableTournaments() => throw ServerSide.Only();
        public virtual InstanceID<IPlayer> Login() => throw ServerSide.Only();
        public virtual InstanceID<IPlayer> LoginForTournament(InstanceID callingTournament) => throw ServerSide.Only();
        public virtual bool HasMember(InstanceID<IPlayer> user) => throw ServerSide.Only();
        public virtual InstanceID<IPlayer> AddManager(InstanceID<IPlayer> user) => throw ServerSide.Only();
        public virtual InstanceID<IPlayer> AddOrganizer(InstanceID<IPlayer> user) => throw ServerSide.Only();
        public virtual InstanceID<IPlayer> AddDirector(InstanceID<IPlayer> user) => throw ServerSide.Only();
        public virtual InstanceID<IPlayer> RemoveManager(InstanceID<IPlayer> user) => throw ServerSide.Only();
        public virtual InstanceID<IPlayer> RemoveOrganizer(InstanceID<IPlayer> user) => throw ServerSide.Only();
        public virtual InstanceID<IPlayer> RemoveDirector(InstanceID<IPlayer> user) => throw ServerSide.Only();
        public virtual bool ConsumeUsageLicense(InstanceID<ITournament> tournamentID) => throw ServerSide.Only();
        public virtual bool RefundUsageLicense(InstanceID<ITournament> tournamentID) => throw ServerSide.Only();
        public virtual bool SetLogoSkin(string skinName, ImageDTO skinDTO) => throw ServerSide.Only();
        public virtual bool SetFloorSkin(string skinName, ImageDTO skinDTO) => throw ServerSide.Only();
        public virtual bool SetTableSkin(string skinName, ImageDTO skinDTO) => throw ServerSide.Only();
        public virtual bool SetCardBackSkin(string skinName, ImageDTO skinDTO) => throw ServerSide.Only();
        public virtual bool SetCardFrontSkin(string skinName, ImageDTO skinDTO) => throw ServerSide.Only();
        public virtual bool DeleteLogoSkin(string skinName) => throw ServerSide.Only();
        public virtual bool DeleteFloorSkin(string skinName) => throw ServerSide.Only();
        public virtual bool DeleteTableSkin(string skinName) => throw ServerSide.Only();
        public virtual bool DeleteCardBackSkin(string skinName) => throw ServerSide.Only();
        public virtual bool DeleteCardFrontSkin(string skinName) => throw ServerSide.Only();
        /// <summary>
        /// Takes nothing and returns nothing. A void call cannot be the body of the
        /// Expression&lt;Func&lt;T, R&gt;&gt; that SYNETORProxy.Call takes, so it cannot be sent
        /// that way.
        /// </summary>
        public virtual void Upgrade() => throw ServerSide.Only();
    }
}
