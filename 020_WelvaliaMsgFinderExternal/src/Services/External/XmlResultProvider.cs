/*
 * Builds XML documents describing message groups, subgroups, message types, their texts and linked
 * tips, reading entities through the injected context and wrapping results via the injected XML
 * service. Public methods compose queries, narrow them by group, subgroup, code, language, liuid
 * or component, load the rows, then pass entities to private element builders. Group and subgroup
 * arguments go through the same rule everywhere: a string parsing as a hex byte matches the master
 * code, otherwise it is compared to the name case-insensitively. Most methods return null instead
 * of a document when nothing matches, so callers must treat null as "not found".
 */
using Welvalia.MsgFinder.Common.Model.Entities;
using Welvalia.MsgFinder.Common.Utility;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Welvalia.MsgFinder.External.Services.External {
    /// <summary>
    /// Stateless apart from the two injected dependencies, so each call runs its own queries
    /// against the shared context.
    /// </summary>
    public class XmlResultProvider : IXmlResultProvider {
        public ILiMsgContext Context { get; }
        public IXmlService XmlService { get; }

        public XmlResultProvider(ILiMsgContext context, IXmlService xmlService) {
            Context = context;
            XmlService = xmlService;
        }

        /// <summary>
        /// Lists every message group with its name, master code and a link to its subgroups; for
        /// url "/api" and group "Engine" the link target is "/api/groups/Engine/subgroups.xml".
        /// Returns null when the table is empty.
        /// </summary>
        public async Task<XDocument> GetGroups(string url) {
            List<TMessageGroup> messageGroups = await Context.MessageGroups.ToListAsync();
            if(messageGroups.Count == 0) {
                return null;
            }

            return new XDocument(XmlService.Declaration,
                new XElement("groups",
                    messageGroups.Select(
                        messageGroup => new XElement("group",
                            XmlService.GetLink("subgroups", url + "/groups/" + messageGroup.Name + "/subgroups.xml"),
                            new XElement("name", messageGroup.Name), 
                            new XElement("mastercode", messageGroup.MasterGroupCode)))));
        }

        /// <summary>
        /// Passes a null group so the shared helper applies no group filter and lists all
        /// subgroups.
        /// </summary>
        public async Task<XDocument> GetSubGroups(string url) {
            return await GetSubgroups(null, url);
        }

        /// <summary>
        /// Same output as the unfiltered variant, narrowed to subgroups of the given group name or
        /// hex master code.
        /// </summary>
        public async Task<XDocument> GetSubgroupsForGroup(string group, string url) {
            return await GetSubgroups(group, url);
        }

        /// <summary>
        /// A null code matches every message type, and Take caps the result at 100 rows with no
        /// ordering applied. Types with no text in the requested language get a null element from
        /// the builder, and XElement skips null content, so they are left out of the list rather
        /// than failing it.
        /// </summary>
        public async Task<XDocument> GetMessageCodes(long? code, string language) {
            List<TMessageType> messageCodes = await Context.MessageTypes.Where(_ => code == null || _.Code == code).Take(100).ToListAsync();
            if(messageCodes.Count == 0) {
                return null;
            }

            return new XDocument(XmlService.Declaration, new XElement("messagecodes", messageCodes.Select(o => GetElementForMessageType(o, language))));
        }

        public async Task<XDocument> GetMessageCode(int? id, string language) {
            // The includes load every navigation the full builder reads (liuids, components, tips,
            // texts with their languages, subgroup), so the element is built from rows already
            // fetched in one query.
            TMessageType messageCode = await Context.MessageTypes.Include(_ => _.Liuids).Include(_ => _.Components).Include(_ => _.MessageTypeTips).Include(_ => _.MessageTexts)
                .Include(_ => _.MessageTexts.Select(__ => __.Language)).Include(_ => _.MessageSubgroup).FirstOrDefaultAsync(_ => _.Id == id);

            if(messageCode == null) {
                return null;
            }

            // Null here means the type exists but has no text in the requested language, which is
            // reported the same as a missing type.
            XElement xMessageCode = GetFullElementForMessageType(messageCode, language);
            if(xMessageCode == null) {
                return null;
            }

            return new XDocument(XmlService.Declaration, xMessageCode);
        }

        /// <summary>
        /// Strips "0x" and parses the rest as hex, so "0x1A" and "1a" both give 26, and "12" gives
        /// 18, not 12. A value over two hex digits, such as "1FF", or any non-hex character fails
        /// the parse and yields null, making the caller fall back to matching by name. Null, empty
        /// or whitespace input also yields null.
        /// </summary>
        private byte? ParseMasterCode(string groupSpecifier) {
            if(string.IsNullOrWhiteSpace(groupSpecifier)) {
                return null;
            }
            byte groupMasterCode;
            // A name made only of one or two hex digits, such as "Ab", is read as code 171 and
            // never compared as a name.
            return byte.TryParse(groupSpecifier.Replace("0x", ""), NumberStyles.AllowHexSpecifier, null, out groupMasterCode) 
                ? (byte?)groupMasterCode 
                : null;
        }

        /// <summary>
        /// Both group and subgroup must match, each by master code or by case-insensitive name; the
        /// result lists every matching type in all languages because no language is passed to the
        /// element builder.
        /// </summary>
        public async Task<XDocument> GetMessageCodesByGroup(string group, string subgroup) {
            IQueryable<TMessageType> messageTypesQuery =
                Context.MessageTypes.Include(_ => _.MessageTexts).Include(_ => _.MessageTexts.Select(__ => __.Language));

            byte? groupMasterCode = ParseMasterCode(group);
            byte? subgroupMasterCode = ParseMasterCode(subgroup);

            if(groupMasterCode.HasValue) {
                // The cast to int? lets the nullable byte from the parser compare against the
                // stored code inside the translated query.
                messageTypesQuery = messageTypesQuery.Where(messageType => (int?)messageType.MessageSubgroup.MessageGroup.MasterGroupCode == groupMasterCode.Value);
            }
            else {
                messageTypesQuery = messageTypesQuery.Where(messageType => messageType.MessageSubgroup.MessageGroup.Name.ToLower() == group.ToLower());
            }
            if(subgroupMasterCode.HasValue) {
                messageTypesQuery = messageTypesQuery.Where(_ => (int?)_.MessageSubgroup.MasterSubGroupCode == subgroupMasterCode.Value);
            }
            else {
                messageTypesQuery = messageTypesQuery.Where(_ => _.MessageSubgroup.Name.ToLower() == subgroup.ToLower());
            }

            // Types without any text produce a null element and are silently dropped from the list
            // below.
            List<TMessageType> messageCodes = await messageTypesQuery.ToListAsync();
            if(messageCodes.Count == 0) {
                return null;
            }

            return new XDocument(XmlService.Declaration, 
                new XElement("messagecodes", messageCodes.Select(o => GetElementForMessageType(o))));
        }

        /// <summary>
        /// Combines a code filter with the same group and subgroup rules as the group listing, then
        /// returns the first match as a full element with liuids, components and tip ids. The
        /// method returns null both when no type matches and when the match has no text in the
        /// requested language.
        /// </summary>
        public async Task<XDocument> GetMessageCodeByGroupAndCodeAndLanguage(string group, string subgroup, long code, string language) {
            IQueryable<TMessageType> messageTypesQuery = Context.MessageTypes.Include(_ => _.Liuids).Include(_ => _.Components).Include(_ => _.MessageTypeTips).Include(_ => _.MessageTexts)
                .Include(_ => _.MessageTexts.Select(__ => __.Language)).Where(_ => _.Code == code);

            byte? groupMasterCode = ParseMasterCode(group);
            byte? subgroupMasterCode = ParseMasterCode(subgroup);

            if(groupMasterCode.HasValue) {
                messageTypesQuery = messageTypesQuery.Where(_ => (int?)_.MessageSubgroup.MessageGroup.MasterGroupCode == groupMasterCode.Value);
            } else {
                messageTypesQuery = messageTypesQuery.Where(_ => _.MessageSubgroup.MessageGroup.Name.ToLower() == group.ToLower());
            }
            if(subgroupMasterCode.HasValue) {
                messageTypesQuery = messageTypesQuery.Where(_ => (int?) _.MessageSubgroup.MasterSubGroupCode == subgroupMasterCode.Value);
            } else {
                messageTypesQuery = messageTypesQuery.Where(_ => _.MessageSubgroup.Name.ToLower() == subgroup.ToLower());
            }

            TMessageType messageType = await messageTypesQuery.FirstOrDefaultAsync();
            if(messageType == null) {
                return null;
            }

            XElement xMessageCode = GetFullElementForMessageType(messageType, language);
            if(xMessageCode == null) {
                return null;
            }
            return new XDocument(XmlService.Declaration, xMessageCode);
        }

        /// <summary>
        /// Looks up the tip links for one tip id and renders each linked message type; a type
        /// linked twice appears twice, and types with no text drop out.
        /// </summary>
        public async Task<XDocument> GetMessageCodesByTipId(int tipId) {
            List<TMessageTypeTip> messageCodes =
                await Context.MessageTypeTips.Include(_ => _.MessageType).Include(_ => _.MessageType.MessageTexts).Include(_ => _.MessageType.MessageTexts.Select(__ => __.Language))
                    .Where(_ => _.TipId == tipId).ToListAsync();
            if(messageCodes.Count == 0) {
                return null;
            }
            return new XDocument(XmlService.Declaration, new XElement("messagecodes", messageCodes.Select(o => GetElementForMessageType(o.MessageType))));
        }

        /// <summary>
        /// Unlike most methods here this never returns null: with no tip types it still yields an
        /// empty tip_types root.
        /// </summary>
        public async Task<XDocument> GetTipTypes() {
            List<TTipType> tipTypes = await Context.TipTypes.ToListAsync();
            return new XDocument(XmlService.Declaration, new XElement("tip_types", tipTypes.Select(CreateTipElement)));
        }

        /// <summary>
        /// Tips linked to one message type id, ordered by tip type then by descending priority. A
        /// liuid or component path that does not exist makes the filter return null, and the method
        /// passes that on as a null document.
        /// </summary>
        public async Task<XDocument> GetTipsForMessageCodeId(int id, string liuid, string component, string url) {
            IQueryable<TMessageTypeTip> messageTypeTipsQuery = QueryOrderedMessageTypeTips().Where(_ => _.MessageTypeId == id);
            messageTypeTipsQuery = await FilterByLiuidOrComponent(liuid, component, messageTypeTipsQuery);
            if(messageTypeTipsQuery == null) {
                return null;
            }
            List<TMessageTypeTip> messageTypeTips = await messageTypeTipsQuery.ToListAsync();
            if(!messageTypeTips.Any()) {
                return null;
            }
            return new XDocument(XmlService.Declaration, new XElement("tips", messageTypeTips.Select(messageTypeTip => CreateElementForLinkedTip(messageTypeTip, url))));
        }

        /// <summary>
        /// Shared base query: includes each link's tip and fixes the order used in every tip
        /// listing, lowest tip type id first and, within a type, highest priority first. Callers
        /// must add Where clauses after this, since they keep that order.
        /// </summary>
        private IOrderedQueryable<TMessageTypeTip> QueryOrderedMessageTypeTips() {
            return Context.MessageTypeTips.Include(_ => _.Tip).OrderBy(_ => _.Tip.TipTypeId).ThenByDescending(_ => _.Priority);
        }
        
        /// <summary>
        /// Both group and subgroup are lowercased first, so null for either throws before any query
        /// runs. The lowered strings are then parsed as hex master codes or compared to lowercased
        /// names, the same rule the shared parser applies elsewhere.
        /// </summary>
        public async Task<XDocument> GetTipsForMessageCodeAndGroup(long code, string group, string subgroup, string liuid, string component, string url) {
            group = group.ToLower();
            subgroup = subgroup.ToLower();

            IQueryable<TMessageTypeTip> messageTypeTipsQuery =
                QueryOrderedMessageTypeTips().Where(messageTypeTip => messageTypeTip.MessageType.Code == code);

            byte masterGroupCode;
            if(byte.TryParse(group.Replace("0x", ""), NumberStyles.AllowHexSpecifier, null, out masterGroupCode)) {
                messageTypeTipsQuery =
                    messageTypeTipsQuery.Where(
                        messageTypeTip => (int?) messageTypeTip.MessageType.MessageSubgroup.MessageGroup.MasterGroupCode == masterGroupCode);
            } else {
                messageTypeTipsQuery =
                    messageTypeTipsQuery.Where(
                        messageTypeTip => messageTypeTip.MessageType.MessageSubgroup.MessageGroup.Name.ToLower() == group);
            }
            byte masterSubGroupCode;
            if(byte.TryParse(subgroup.Replace("0x", ""), NumberStyles.AllowHexSpecifier, null, out masterSubGroupCode)) {
                messageTypeTipsQuery =
                    messageTypeTipsQuery.Where(
                        messageTypeTip => (int?) messageTypeTip.MessageType.MessageSubgroup.MasterSubGroupCode == masterSubGroupCode);
            }
            else {
                messageTypeTipsQuery =
                    messageTypeTipsQuery.Where(
                        messageTypeTip => messageTypeTip.MessageType.MessageSubgroup.Name.ToLower() == subgroup);
            }
            // Runs after the group filters so the hierarchy restriction narrows the already
            // filtered query; a null result means the liuid or component path was not found.
            messageTypeTipsQuery = await FilterByLiuidOrComponent(liuid, component, messageTypeTipsQuery);
            if(messageTypeTipsQuery == null) {
                return null;
            }
            List<TMessageTypeTip> messageTypeTips = await messageTypeTipsQuery.ToListAsync();
            if(messageTypeTips.Count == 0) {
                return null;
            }

            return new XDocument(XmlService.Declaration, new XElement("tips", messageTypeTips.Select(messageTypeTip => CreateElementForLinkedTip(messageTypeTip, url))));
        }

        /// <summary>
        /// Returns null both for an unknown id and for a tip that has no text in the requested
        /// language; a null language keeps all texts.
        /// </summary>
        public async Task<XDocument> GetTip(int id, string language) {
            TTip tip = await Context.Tips.Include(_ => _.TipTexts).FirstOrDefaultAsync(_ => _.Id == id);
            if(tip == null) {
                return null;
            }
            XElement xmlTip = CreateElementForTip(tip, language);
            if(xmlTip == null) {
                return null;
            }
            return new XDocument(XmlService.Declaration, xmlTip);
        }

        /// <summary>
        /// Returns the activation and deactivation text of the matching message type per language.
        /// An empty language keeps every language; otherwise the language's English name is matched
        /// ignoring case. Group and subgroup must not be null because they are lowercased up front.
        /// </summary>
        public async Task<XDocument> GetMessageTexts(string group, string subgroup, long code, string language) {
            group = group.ToLower();
            subgroup = subgroup.ToLower();

            IQueryable<TMessageText> messageTextsQuery =
                Context.MessageTexts.Include(_ => _.Language).Where(
                    messageText =>
                        messageText.MessageType.Code == code &&
                        (messageText.Language.EnglishName.ToLower().Equals(language.ToLower()) || string.IsNullOrEmpty(language)));
            byte masterGroupCode;
            if(byte.TryParse(group.Replace("0x", ""), NumberStyles.AllowHexSpecifier, null, out masterGroupCode)) {
                messageTextsQuery = messageTextsQuery.Where(
                    messageText => (int?) messageText.MessageType.MessageSubgroup.MessageGroup.MasterGroupCode == masterGroupCode);
            }
            else {
                messageTextsQuery = messageTextsQuery.Where(
                    messageText => messageText.MessageType.MessageSubgroup.MessageGroup.Name.ToLower() == group);
            }
            byte masterSubgroupCode;
            if(byte.TryParse(subgroup.Replace("0x", ""), NumberStyles.AllowHexSpecifier, null, out masterSubgroupCode)) {
                messageTextsQuery =
                    messageTextsQuery.Where(messageText => (int?) messageText.MessageType.MessageSubgroup.MasterSubGroupCode == masterSubgroupCode);
            }
            else {
                messageTextsQuery =
                    messageTextsQuery.Where(messageText => messageText.MessageType.MessageSubgroup.Name.ToLower() == subgroup);
            }

            List<TMessageText> messageTexts = await messageTextsQuery.ToListAsync();
            if(!messageTexts.Any()) {
                return null;
            }

            // Each text element carries the language as an attribute, with activation and
            // deactivation as separate children, mirroring the text shape produced by the message
            // type builder.
            return new XDocument(XmlService.Declaration,
                new XElement("texts",
                    messageTexts.Select(
                        messageText => new XElement("text", new XAttribute("language", messageText.Language.EnglishName),
                            new XElement("activation", messageText.ActivationText), new XElement("deactivation", messageText.DeactivationText)))));
        }

        /// <summary>
        /// A group that parses as a hex byte filters by master code, a non-blank one by
        /// case-insensitive name, and null or blank applies no filter. Each subgroup entry links to
        /// its message code list built from the group and subgroup names.
        /// </summary>
        private async Task<XDocument> GetSubgroups(string group, string url) {
            IQueryable<TMessageSubgroup> messageSubgroupsQuery = Context.MessageSubgroups.Include(_ => _.MessageGroup);
            byte? groupMasterCode = ParseMasterCode(group);

            if(groupMasterCode.HasValue) {
                messageSubgroupsQuery = messageSubgroupsQuery.Where(subgroup => (int?)subgroup.MessageGroup.MasterGroupCode == groupMasterCode.Value);
            }
            else if(!string.IsNullOrWhiteSpace(group)) {
                messageSubgroupsQuery = messageSubgroupsQuery.Where(subgroup => subgroup.MessageGroup.Name.ToLower() == group.ToLower());
            }

            List<TMessageSubgroup> subgroups = await messageSubgroupsQuery.ToListAsync();
            if(subgroups.Count == 0) {
                return null;
            }

            return new XDocument(XmlService.Declaration,
                new XElement("subgroups",
                    subgroups.Select(
                        subgroup => new XElement("subgroup",
                            new XElement("groupname", subgroup.MessageGroup.Name),
                            new XElement("name", subgroup.Name), 
                            new XElement("mastercode", subgroup.MasterSubGroupCode), 
                            XmlService.GetLink("messagecodes", url + "/groups/" + subgroup.MessageGroup.Name + "/subgroups/" + subgroup.Name + "/messagecodes.xml")))));
                
        }

        /// <summary>
        /// Adds liuid paths, component paths and linked tip ids to the basic element. The
        /// null-conditional calls keep a null from the basic builder (no matching text) as the
        /// result, so callers can still detect it. The three collections must already be loaded on
        /// the entity.
        /// </summary>
        private XElement GetFullElementForMessageType(TMessageType messageType, string language = null) {
            XElement xMessageCode = GetElementForMessageType(messageType, language);
            xMessageCode?.Add(
                new XElement("liuids", messageType.Liuids.Select(o => new XElement("liuid", o.FullPath))));

            xMessageCode?.Add(
                new XElement("components", messageType.Components.Select(o => new XElement("component", o.FullPath))));

            xMessageCode?.Add(
                new XElement("tips", messageType.MessageTypeTips.Select(o => new XElement("tip", o.TipId))));
            return xMessageCode;
        }

        /// <summary>
        /// Selects the type's texts, all of them when language is null or empty, otherwise only
        /// those whose English language name equals it ignoring case. If none remain it returns
        /// null so list callers drop the type and single-item callers report not found. The text
        /// sequence is lazy: Any evaluates it once and the texts element evaluates it again.
        /// </summary>
        private XElement GetElementForMessageType(TMessageType messageType, string language = null) {
            IEnumerable<XElement> texts = messageType.MessageTexts
                .Where(_ => string.IsNullOrEmpty(language?.ToLower()) || _.Language.EnglishName.ToLower().Equals(language.ToLower()))
                .Select(text => new XElement("text", new XAttribute("language", text.Language.EnglishName), 
                    new XElement("activation", text.ActivationText), new XElement("deactivation", text.DeactivationText)));

            if(!texts.Any()) {
                return null;
            }

            // Reads the subgroup and its group through navigation properties, so both must be
            // reachable from the loaded entity.
            return new XElement("messagecode",
                new XElement("id", messageType.Id),
                new XElement("dec", messageType.Code),
                new XElement("hex", messageType.CodeAsHexString),
                new XElement("define_name", messageType.DefineName),
                new XElement("spn", messageType.Spn),
                new XElement("fmi", messageType.Fmi),
                new XElement("groupname", messageType.MessageSubgroup.MessageGroup.Name),
                new XElement("subgroupname", messageType.MessageSubgroup.Name),
                new XElement("texts", texts));
        }

        /// <summary>
        /// One tip type with its id, code as identifier and one translation per name, each tagged
        /// with the language's English name as an attribute.
        /// </summary>
        private XElement CreateTipElement(TTipType tipType) {
            return new XElement("tip_type", new XElement("id", tipType.Id), new XElement("identifier", tipType.Code), 
                new XElement("translations", tipType.TipTypeNames.Select(name => { var o = new XElement("translation", new XElement("name", name.Name), new XElement("description", name.Description));
                    o.SetAttributeValue("language", name.Language.EnglishName);
                    return o; })));
        }

        /// <summary>
        /// The self link is the base url plus "/tips/" and the tip id, e.g. "/api" and 7 give
        /// "/api/tips/7". A link with no liuid or component writes an empty element for that field.
        /// </summary>
        private XElement CreateElementForLinkedTip(TMessageTypeTip messageTypeTip, string url) {
            TTip tip = messageTypeTip.Tip;
            return new XElement("tip", XmlService.GetLink("self", string.Format("{0}/tips/{1}", url, tip.Id)), new XElement("id", tip.Id), 
                new XElement("type", tip.TipType.Code), new XElement("priority", messageTypeTip.Priority), new XElement("liuid", messageTypeTip.Liuid?.FullPath), 
                new XElement("component", messageTypeTip.Component?.FullPath));
        }

        /// <summary>
        /// Only a null language keeps every text; an empty string matches no English name, so with
        /// empty input the method returns null. That null tells GetTip to report not found.
        /// </summary>
        private XElement CreateElementForTip(TTip tip, string language = null) {
            IEnumerable<XElement> texts = 
                tip.TipTexts.Where(o => language == null || o.Language.EnglishName.ToLower().Equals(language.ToLower())).Select(o =>
                {
                    var xo = new XElement("text", o.Text);
                    xo.SetAttributeValue("language", o.Language.EnglishName);
                    return xo;
                });
            if(!texts.Any()) {
                return null;
            }
            return new XElement("tip", new XElement("id", tip.Id), new XElement("type", tip.TipType.Code), new XElement("texts", texts));
        }

        /// <summary>
        /// Filters tip links by message code, optional tip type code (case-insensitive) and
        /// optional exact priority, then by group and subgroup and by liuid or component. Unlike
        /// the other methods it returns a root with no declaration and, when nothing matches, an
        /// empty tips element rather than null; only an unknown liuid or component path gives null.
        /// </summary>
        public async Task<XDocument> GetTipTexts(string group, string subgroup, long code, string language, string liuid, string component, int? priority, string tipType) {
            IQueryable<TMessageTypeTip> messageTypeTipsQuery =
                QueryOrderedMessageTypeTips().Include(_ => _.Tip).Include(_ => _.Tip.TipType).Include(_ => _.Liuid).Include(_ => _.Component).Where(
                    messageTypeTip =>
                        messageTypeTip.MessageType.Code == code &&
                        (tipType == null || messageTypeTip.Tip.TipType.Code.ToLower().Equals(tipType.ToLower())) &&
                        (!priority.HasValue || messageTypeTip.Priority == priority.Value));

            // The fallback name comparisons below use group and subgroup exactly as passed, not
            // lowercased, while the stored names are lowercased.
            byte? groupMasterCode = ParseMasterCode(group);
            byte? subgroupMasterCode = ParseMasterCode(subgroup);

            if(groupMasterCode.HasValue) {
                messageTypeTipsQuery = messageTypeTipsQuery.Where(messageTypeTip => (int?) messageTypeTip.MessageType.MessageSubgroup.MessageGroup.MasterGroupCode == groupMasterCode.Value);
            } else {
                messageTypeTipsQuery = messageTypeTipsQuery.Where(
                    messageTypeTip => messageTypeTip.MessageType.MessageSubgroup.MessageGroup.Name.ToLower() == group);
            }
            if(subgroupMasterCode.HasValue) {
                messageTypeTipsQuery = messageTypeTipsQuery.Where(messageTypeTip => (int?) messageTypeTip.MessageType.MessageSubgroup.MasterSubGroupCode == subgroupMasterCode.Value);
            } else {
                messageTypeTipsQuery = messageTypeTipsQuery.Where(
                    messageTypeTip => messageTypeTip.MessageType.MessageSubgroup.Name.ToLower() == subgroup);
            }
            messageTypeTipsQuery = await FilterByLiuidOrComponent(liuid, component, messageTypeTipsQuery);
            if(messageTypeTipsQuery == null) {
                return null;
            }

            List<TMessageTypeTip> messageTypeTips = await messageTypeTipsQuery.ToListAsync();
            // Groups links by their tip entity, so a tip linked several times with different
            // priorities, liuids or components becomes one entry with several associations.
            // GroupBy keeps the order in which each tip first appears, which is the
            // type-then-priority order of the base query.
            List<IGrouping<TTip, TMessageTypeTip>> associatedTips = messageTypeTips.GroupBy(messageTypeTip => messageTypeTip.Tip).ToList();

            IEnumerable<int> tipIds = associatedTips.Select(o => o.Key.Id);

            // A second query loads the texts of just the collected tip ids, keyed by id, filtered
            // by language with empty or null keeping all. Each tip id from the first query is
            // looked up in this dictionary when the XML is built.
            Dictionary<int, IEnumerable<TTipText>> tipTexts = await Context.Tips.Include(_ => _.TipTexts).Include(_ => _.TipTexts.Select(__ => __.Language)).Where(tip => tipIds.Contains(tip.Id))
                .ToDictionaryAsync(tip => tip.Id, tip => tip.TipTexts.Where(text => string.IsNullOrEmpty(language) || text.Language.EnglishName.ToLower().Equals(language.ToLower())));

            return new XDocument(
                new XElement("tips", associatedTips.Select(associatedTip => new XElement("tip", new XElement("id", associatedTip.Key.Id), new XElement("type", associatedTip.Key.TipType.Code),
                    new XElement("associations", associatedTip.Select(tip => new XElement("association", new XElement("priority", tip.Priority), new XElement("liuid", tip.Liuid?.FullPath),
                        new XElement("component", tip.Component?.FullPath)))),
                    new XElement("texts", tipTexts[associatedTip.Key.Id].Select(text => new XElement("text", new XAttribute("language", text.Language.EnglishName), text.Text)))))));
        }

        /// <summary>
        /// A liuid takes precedence, and the component is only used when liuid is null; with both
        /// null the query comes back unchanged. A path that matches no stored liuid or component
        /// returns null instead of a query. Matching keeps links whose node is the filter node, one
        /// of its descendants or one of its ancestors, since hierarchyid treats a node as its own
        /// descendant.
        /// </summary>
        private async Task<IQueryable<TMessageTypeTip>> FilterByLiuidOrComponent(string liuid, string component, IQueryable<TMessageTypeTip> messageTypeTipsQuery) {
            if(liuid != null) {
                TLiuid filterLiuid = await Context.Liuids.FirstOrDefaultAsync(_ => _.FullPath.Equals(liuid));
                if(filterLiuid == null) {
                    return null;
                }
                // Testing both directions means a tip attached to a parent node also applies to
                // the requested child node, and tips on nodes below it are included too.
                messageTypeTipsQuery = messageTypeTipsQuery.Where(messageTypeTip => messageTypeTip.Liuid.HierarchyId.IsDescendantOf(filterLiuid.HierarchyId) || filterLiuid.HierarchyId.IsDescendantOf(messageTypeTip.Liuid.HierarchyId));
            }
            else if(component != null) {
                TComponent filterComponent = await Context.Components.FirstOrDefaultAsync(_ => _.FullPath.Equals(component));
                if(filterComponent == null) {
                    return null;
                }
                messageTypeTipsQuery = messageTypeTipsQuery.Where(messageTypeTip => 
                    messageTypeTip.Component.HierarchyId.IsDescendantOf(filterComponent.HierarchyId) || filterComponent.HierarchyId.IsDescendantOf(messageTypeTip.Component.HierarchyId));
            }
            return messageTypeTipsQuery;
        }
    }
}
