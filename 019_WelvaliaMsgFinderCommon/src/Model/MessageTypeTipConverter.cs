using AutoMapper;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welvalia.MsgFinder.Common.Model
{
    /// <summary>
    /// AutoMapper converter that turns one MessageTypeTipCreationDto into TMessageTypeTip link
    /// rows. It makes one row for each non-null linked liuid and one for each non-null linked
    /// component. Each row carries the DTO's MessageTypeId, Priority and TipId.
    /// </summary>
    public class MessageTypeTipConverter : ITypeConverter<MessageTypeTipCreationDto, IEnumerable<TMessageTypeTip>>
    {
        public IEnumerable<TMessageTypeTip> Convert(MessageTypeTipCreationDto source, IEnumerable<TMessageTypeTip> destination, ResolutionContext context)
        {
            List<TMessageTypeTip> mappedTip = new List<TMessageTypeTip>();

            // Null lists and null entries produce no rows. For example, LinkedLiuids {4, null, 5}
            // with LinkedComponents null gives rows for liuids 4 and 5 only.
            if (source.LinkedLiuids != null)
            {
                var mappedTipsFromLiuids =
                    source.LinkedLiuids.Where(a=>a.HasValue).Select(liuidId => 
                    new TMessageTypeTip()
                    {
                        MessageTypeId = source.MessageTypeId,
                        LiuidId = liuidId,
                        Priority = source.Priority,
                        TipId = source.TipId
                    });

                // Materialises the deferred Select into the list at this point.
                mappedTip.AddRange(mappedTipsFromLiuids);
            }
            if (source.LinkedComponents != null)
            {
                var mappedTipsFromComponents =
                    source.LinkedComponents.Where(a => a.HasValue).Select(componentId =>
                    new TMessageTypeTip()
                    {
                        MessageTypeId = source.MessageTypeId,
                        ComponentId = componentId,
                        Priority = source.Priority,
                        TipId = source.TipId
                    });

                mappedTip.AddRange(mappedTipsFromComponents);
            }

            // The order is liuid rows, then component rows. If there are no usable ids, an empty
            // list is returned.
            return mappedTip;
        }
    }
}
