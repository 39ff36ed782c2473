/*
 * Manages stored XSLT export transformations over REST. Create, update and delete need the
 * Administrate policy; single and list reads need PerformExports. Each write checks the DTO, loads
 * or adds the entity through the context, maps between DTO and entity with AutoMapper and saves,
 * then maps the saved entity back for the response.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Welvalia.MsgFinder.API.Services;
using Welvalia.MsgFinder.API.Services.BaseData;
using Welvalia.MsgFinder.API.Services.Export;
using Welvalia.MsgFinder.Common;
using Welvalia.MsgFinder.Common.Constants;
using Welvalia.MsgFinder.Common.Model;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Welvalia.MsgFinder.API.Controllers
{
    /// <summary>
    /// There is no class-level Authorize attribute; each action sets its own policy.
    /// </summary>
    [Route("api/[controller]")]
    [ResponseCache(CacheProfileName = "NoCaching")]
    public class XsltController : Controller
    {
        private readonly ILiMsgContext _liMsgContext;
        private readonly IMapper _mapper;

        public XsltController(ILiMsgContext liMsgContext, IMapper mapper)
        {
            _liMsgContext = liMsgContext;
            _mapper = mapper;
        }

        [HttpPost]
        [Authorize(Policy = "Administrate")]
        [ProducesResponseType(typeof(XmlExportTransformationDto), StatusCodes.Status200OK)]
        public async Task<ActionResult> Create([FromBody] XmlExportTransformationDto xmlExportTransformationDto)
        {
            // Name and Description must both be non-empty; a null or empty value returns 400
            // before any database access.
            if (string.IsNullOrEmpty(xmlExportTransformationDto.Name) || string.IsNullOrEmpty(xmlExportTransformationDto.Description))
                return BadRequest();

            // This lookup keeps names unique on create; SingleOrDefaultAsync throws if the table
            // already holds duplicates.
            var existingTransformation =
                await _liMsgContext.XmlExportTransformations.SingleOrDefaultAsync(_ => _.Name == xmlExportTransformationDto.Name);

            if (existingTransformation != null)
                return BadRequest("XSLT with the same name exists already.");
            
            // The new entity is built from the DTO, and nothing is written until SaveChangesAsync
            // runs.
            var newTranformation = _mapper.Map<TXmlExportTransformation>(xmlExportTransformationDto);

            _liMsgContext.XmlExportTransformations.Add(newTranformation);

            await _liMsgContext.SaveChangesAsync();

            // Mapped after the save, so the response shows the entity as stored, including values
            // the database assigned.
            return Ok(_mapper.Map<XmlExportTransformationDto>(newTranformation));
        }

        [HttpPut("{id}")]
        [Authorize(Policy = "Administrate")]
        [ProducesResponseType(typeof(XmlExportTransformationDto), StatusCodes.Status200OK)]
        public async Task<ActionResult> Update(int id, [FromBody] XmlExportTransformationDto xmlExportTransformationDto)
        {
            if (string.IsNullOrEmpty(xmlExportTransformationDto.Name) || string.IsNullOrEmpty(xmlExportTransformationDto.Description))
                return BadRequest();

            // Looks up by route id and answers 400, not 404, when no row matches.
            var existingXmlTransformation =
                await _liMsgContext.XmlExportTransformations.SingleOrDefaultAsync(_ => _.Id == id);

            if (existingXmlTransformation == null)
                return BadRequest("XSLT does not exist.");

            // Mapping onto the loaded entity copies DTO values into it, and SaveChangesAsync
            // writes whatever changed.
            _mapper.Map(xmlExportTransformationDto, existingXmlTransformation);

            await _liMsgContext.SaveChangesAsync();

            return Ok(_mapper.Map<XmlExportTransformationDto>(existingXmlTransformation));
        }

        [HttpDelete("{id}")]
        [Authorize(Policy = "Administrate")]
        public async Task<ActionResult> Delete(int id)
        {
            var xmlExportTransformation = await _liMsgContext.XmlExportTransformations.SingleOrDefaultAsync(_ => _.Id == id);

            // Delete answers 404 for an unknown id.
            if (xmlExportTransformation == null)
                return NotFound();

            // Remove from Database
            _liMsgContext.XmlExportTransformations.Remove(xmlExportTransformation);

            // Save
            await _liMsgContext.SaveChangesAsync();

            return Ok();
        }

        [HttpGet("{id}")]
        [Authorize(Policy = "PerformExports")]
        public async Task<XmlExportTransformationDto> Get(int id)
        {
            // No null check here: an unknown id hands null to the mapper.
            var xmlExportTransformation = await _liMsgContext.XmlExportTransformations.SingleOrDefaultAsync(_ => _.Id == id);

            return _mapper.Map<XmlExportTransformationDto>(xmlExportTransformation);
        }

        [HttpGet]
        [Authorize(Policy = "PerformExports")]
        [ProducesResponseType(typeof(XmlExportTransformationDto[]), StatusCodes.Status200OK)]
        public async Task<ActionResult> GetAll()
        {
            var xmlExportTransformations = await _liMsgContext.XmlExportTransformations.ToListAsync();

            // An empty table yields 204 No Content rather than an empty array.
            if (!xmlExportTransformations.Any())
                return NoContent();

            return Ok(_mapper.Map<XmlExportTransformationDto[]>(xmlExportTransformations));
        }
    }
}
